/*
 * Shows a root's targeter sprite and swaps it between its starting look and a highlight look when
 * asked. It can be hidden, and it is kept unrotated in world space.
 */
using UnityEngine;

public class RootTargeter : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;

    Sprite DefaultSprite;
    Color DefaultColor;

    public Sprite HighlightSprite;
    public Color HighlightColor;

    public bool overrideHighlight;

    // Start is called before the first frame update
    void Start()
    {
        // The sprite and colour assigned in the editor are kept so that turning the highlight off
        // can restore them.
        DefaultSprite = spriteRenderer.sprite;
        DefaultColor = spriteRenderer.color;
    }

    public void Hightlight(bool highlight)
    {
        // While overrideHighlight is set, calls leave the current look unchanged.
        if (overrideHighlight) return;
        
        if (highlight)
        {
            spriteRenderer.color = HighlightColor;
            spriteRenderer.sprite = HighlightSprite;
        }
        else
        {
            spriteRenderer.color = DefaultColor;
            spriteRenderer.sprite = DefaultSprite;
        }
    }

    public void Hide()
    {
        spriteRenderer.enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        // Resets any world rotation, whatever the parent does, so the sprite always stays upright.
        if (transform.rotation != Quaternion.identity)
        {
            transform.rotation = Quaternion.identity;
        }
    }
}
