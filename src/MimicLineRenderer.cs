/*
 * Each frame, copies the target line's points and width curve onto this line, shifting the points
 * by Offset in the target's local space and re-expressing them in this line's local space.
 */
using UnityEngine;

public class MimicLineRenderer : MonoBehaviour
{
    [SerializeField]
    public LineRenderer ThisLine;
    [SerializeField]
    public LineRenderer TargetLine;
    [SerializeField]
    public Vector3 Offset;

    void Update()
    {
        Vector3[] Positions = new Vector3[TargetLine.positionCount];
        TargetLine.GetPositions(Positions);
        for (int w = 0; w < Positions.Length; w++)
        {
            Positions[w] = TargetLine.transform.TransformPoint(Positions[w] + Offset);
            // The point is scaled by this object's local x scale: with scale 2, local (1,0,0)
            // becomes (2,0,0).
            Positions[w] = ThisLine.transform.InverseTransformPoint(Positions[w]) * ThisLine.transform.localScale.x;
        }
        ThisLine.positionCount = TargetLine.positionCount;
        ThisLine.SetPositions(Positions);
        ThisLine.widthCurve = TargetLine.widthCurve;
    }
}
