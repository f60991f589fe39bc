// Stand-in for the Bezier Curve plug-in: a curve point on its own child GameObject of the curve.
using UnityEngine;

public class BezierPoint : MonoBehaviour
{
    // Handles as offsets from the point in world axes, so they move with it: handle1 shapes the
    // segment arriving here, handle2 the segment leaving. Zero handles give straight segments.
    public Vector3 handle1;
    public Vector3 handle2;

    public Vector3 position
    {
        get { return transform.position; }
        set { transform.position = value; }
    }
}
