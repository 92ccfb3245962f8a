/*
 * Colours a root's line by its state. SetRootStateColors maps the RootControl's ACTIVE, DORMANT or
 * DED state to a code from 1 to 3, SetColorOfRoots turns that code and the hover flag into a
 * colour, and SetMaterialColor puts the colour on a fresh copy of normalRoot assigned to this
 * object's LineRenderer. The mouse handlers swap between the highlight and normal materials only
 * while the root is ACTIVE, and set overrideHighlight and isHovered.
 */
using UnityEngine;

public partial class RootSelector : MonoBehaviour
{
    [SerializeField] private bool isHovered;

    [SerializeField] private RootControl rootControlScript;
    public float VarietyOfSpookColors = 60f;

    public Material highlightRoot;
    public Material normalRoot;

    private void OnMouseEnter()
    {
        Debug.Log("Another root hovered");
        SetRootColors(true);

        if (rootControl.rootState == RootState.ACTIVE)
        {
            lineRenderer.material = highlightRoot;
            overrideHighlight = true;
        }

        isHovered = true;
    }

    private void OnMouseExit()
    {
        Debug.Log("Another root not hovered");
        SetRootColors(false);

        if (rootControl.rootState == RootState.ACTIVE)
        {
            lineRenderer.material = normalRoot;
            overrideHighlight = false;
        }

        isHovered = false;
    }

    public void SetRootStateColors(bool mouseHover)
    {
        // Stays 0 for an unhandled state, which SetColorOfRoots logs and shows as blue.
        int color = 0;

        switch (rootControl.rootState)
        {
            case RootState.ACTIVE:
                color = 1;
                break;

            case RootState.DORMANT:
                color = 2;
                break;

            case RootState.DED:
                color = 3;
                break;

            default:
                Debug.LogError("Root State not configured");
                break;
        }

        SetColorOfRoots(color, mouseHover);
    }

    /// <summary>
    /// Hovered shades differ slightly from normal ones: for ACTIVE the green channel drops from
    /// 222/255 to 50/255, for DORMANT the red drops from 225/255 to 200/255, and for DED the grey
    /// rises from 244/255 to pure white.
    /// </summary>
    public void SetColorOfRoots(int spookColor, bool mouseHover)
    {
        Color changeColor;

        switch (spookColor)
        {
            case 0:
                Debug.Log("This Root State is not configured: " + rootControl.rootState + " | " + mouseHover);
                changeColor = new Color(0f, 0f, 1f, 1f);
                break;

            case 1:
                // CHANGE ALL COLORS TO BLUE - LINE RENDERER AND TARGET
                if (mouseHover)
                {
                    changeColor = new Color(0f, 50f/255f, 1f, 1f);
                }
                else
                {
                    changeColor = new Color(0f, 222f / 255f, (1f), 1f);
                }
                
                break;

            case 2:
                // CHANGE ALL COLORS TO RED - LINE RENDERER AND TARGET
                if (mouseHover)
                {
                    changeColor = new Color(200f / 255f, 0f, 0f, 1f);
                }
                else
                {
                    changeColor = new Color(225f / 255f, 0f, 0f, 1f);
                }
                
                break;

            case 3:
                // CHANGE ALL COLORS TO WHATEVER THE HELL YOU WANT, BUT PROBABLY FUNKY
                if (mouseHover)
                {
                    changeColor = new Color(1f, 1f, 1f, 1f);
                }
                else
                {
                    changeColor = new Color(244f / 255f, 244f / 255f, 244f / 255f, 1f);
                }
   
                break;

            default:
                Debug.LogError("Color for spook not configured");
                changeColor = new Color(0f, 1f, 1f, 1f);   // cyan
                break;
        }

        SetMaterialColor(changeColor);
    }

    /// <summary>
    /// Each call allocates a new Material copied from normalRoot, so tinting one root never changes
    /// the shared asset or other roots.
    /// </summary>
    public void SetMaterialColor(Color changeColor)
    {
        // A copy of normalRoot, so the colour stays on this root's line alone.
        Material tempMat = new Material(normalRoot);
        // The tint shows only if the shader of normalRoot exposes a "_Color" property.
        tempMat.SetColor("_Color", changeColor);
        GetComponent<LineRenderer>().material = tempMat;
    }

}
