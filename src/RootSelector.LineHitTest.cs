using UnityEngine;

/// <summary>
/// Hit-tests the cursor and other roots against this root's line, and handles its hover colouring.
/// </summary>
public partial class RootSelector : MonoBehaviour
{
    public LineRenderer lineRenderer;
    public RootControl rootControl;
    
    Color yeller = new Color(255f/255f, 227f/255f, 0f);
    Color brn = new Color(94f/255f, 65f/255f, 44f/255f);

    public float hoverTolerance = -0.15f;

    public bool overrideHighlight;
    /// <summary>
    /// Registers with RootManager in Start, so the manager must already exist by then.
    /// </summary>
    void Start()
    {
        lineRenderer = GetComponent<LineRenderer>();
        rootControl = GetComponent<RootControl>();

        if (RootManager.rootDaddy.startingRootDepth == -1)
        {
            RootManager.rootDaddy.startingRootDepth = rootControl.gameObject.transform.position.y;
        }
            
        RootManager.rootDaddy.AddToRoots(this);
    }


    public void SetRootColors(bool hovered)
    {
        // Recorded and the state colour applied before the override checks, so both stay current
        // even when the hover colouring is suppressed.
        rootControl.mouseHover = hovered;
        SetRootStateColors(hovered);

        if (overrideHighlight)
        {
            return;
        }
        if (!rootControl.AllowHoverHighlight) return;
        
        if (hovered)
        {
            lineRenderer.SetColors(yeller, yeller);
            rootControl.RootTargeter.Hightlight(true);
        }
        else
        {
            lineRenderer.SetColors(brn, brn);
            rootControl.RootTargeter.Hightlight(false);
        }
    }

    /// <summary>
    /// Sum of the segment lengths. Fewer than two points gives 0.
    /// </summary>
    public float GetLineRendererLength()
    {
        var points = new Vector3[lineRenderer.positionCount];
        lineRenderer.GetPositions(points);

        var totalLength = 0f;
        for (var index = 0; index < points.Length-1; index++)
        {
            totalLength += CalculateLineDistance(points[index], points[index + 1]);
        }
        return totalLength;
    }

    public float StartToCollisionDistance(Vector3 mousePos)
    {
        var startPos = lineRenderer.GetPosition(0);
        return CalculateLineDistance(startPos, mousePos);
    }

    //this will calculate the hover tolerance at the approximate point of the cursors collison with the root
    public void setHoverToleranceAtPosition(Vector3 mousePos)
    {
        // The tolerance scales with the width change up to the cursor's straight-line distance
        // from the first point.
        var lineLength = GetLineRendererLength();
        var cursorPosLength = StartToCollisionDistance(mousePos);
        //a ratio of the colisions distance from the start point from the total length of the root
        var cursorPosPercentage = cursorPosLength / lineLength;
        //the difference in width between the start and end of the root
        var widthDifference = lineRenderer.endWidth - lineRenderer.startWidth;
        //The distance between the start and end width multiplied by the ratio of the colisions distance from the start from the total length of the root
        var splitWidth = widthDifference * cursorPosPercentage;
        var splitTolerance = findTolerance(splitWidth);
        
        //set the tolerance
        hoverTolerance = splitTolerance;
    }

    /// <summary>
    /// For a growing width, 0.5 gives -0.15 and 0.1 gives -0.25. The result is never positive, and
    /// shrinking roots get -0.15.
    /// </summary>
    float findTolerance(float width)
    {
        //Im flipping past the 0 to 0.xx change so that roots never exceed the ordered widths
        //the collisions also track better with the mouse this way
        switch (width)
        {
            case > 0:
                return width - 0.35f > 0 ? (width - 0.35f)*-1 : width - 0.35f;
            case 0:
                return -0.3f;
            default:
                return -0.15f;
        }
    }

    /// <summary>
    /// Uses x and y only, so the z of a screen-to-world point has no effect.
    /// </summary>
    public float CalculateLineDistance(Vector3 a, Vector3 b)
    {
        return Mathf.Sqrt(Mathf.Pow(b.y - a.y, 2) + Mathf.Pow(b.x - a.x, 2));
    }

    bool calculatePointLiesOnLine(Vector3 position1, Vector3 position2, Vector3 point)
    {
        // The triangle inequality keeps this from being positive, and it nears zero as the point
        // nears the segment. Ends (0,0) and (2,0) with point (1,0.2) give 2 - 2.0396 = -0.0396,
        // inside a -0.15 tolerance.
        var distance = CalculateLineDistance(position1, position2) - (CalculateLineDistance(position1 , point) + CalculateLineDistance(position2, point));
        // Must run before the comparison, which reads the tolerance set here.
        setHoverToleranceAtPosition(point);
        return 0 >= distance && distance > hoverTolerance;
    }

    /// <summary>
    /// True on the first segment within tolerance. A line with fewer than two points never matches.
    /// </summary>
    public bool PointLiesOnLine(Vector3 point)
    {
        var points = new Vector3[lineRenderer.positionCount];
        lineRenderer.GetPositions(points);

        for (var index = 0; index < points.Length - 1; index++)
        {
            if (!calculatePointLiesOnLine(points[index], points[index + 1], point)) continue;
            
            return true;
        }

        return false;
    }
}
