using UnityEngine;

public class SkyMove : MonoBehaviour
{
    public float MoveXDistance;
    public float MoveXTime;

    public float MoveYDistance;
    public float MoveYTime;

    public float ScaleMod;
    public float ScaleTime;

    // Start is called before the first frame update
    void Start()
    {
        // Scales back and forth between the current size and ScaleMod times it, with no end.
        LeanTween.scale(gameObject, transform.localScale * ScaleMod, ScaleTime).setLoopPingPong();
    }
}
