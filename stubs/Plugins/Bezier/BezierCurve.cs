// Stand-in for the Bezier Curve plug-in: a path through the BezierPoints on the curve's direct
// children, in child order; segment i runs point[i] -> its handle2 -> point[i+1]'s handle1 -> point[i+1].
using UnityEngine;

public class BezierCurve : MonoBehaviour
{
    public BezierPoint this[int index]
    {
        get { return Points()[index]; }
    }

    // t is clamped to 0..1 and spread evenly over the segments (each segment gets the same share of
    // t whatever its length). No points gives the curve's own position.
    public Vector3 GetPointAt(float t)
    {
        BezierPoint[] points = Points();
        if (points.Length == 0)
        {
            return transform.position;
        }
        if (points.Length == 1)
        {
            return points[0].position;
        }
        int segments = points.Length - 1;
        float s = Mathf.Clamp01(t) * segments;
        int i = Mathf.Min((int)s, segments - 1);
        float u = s - i;
        Vector3 p0 = points[i].position;
        Vector3 p1 = p0 + points[i].handle2;
        Vector3 p3 = points[i + 1].position;
        Vector3 p2 = p3 + points[i + 1].handle1;
        float v = 1f - u;
        return p0 * (v * v * v) + p1 * (3f * v * v * u) + p2 * (3f * v * u * u) + p3 * (u * u * u);
    }

    BezierPoint[] Points()
    {
        var list = new System.Collections.Generic.List<BezierPoint>();
        for (int i = 0; i < transform.childCount; i++)
        {
            BezierPoint point = transform.GetChild(i).GetComponent<BezierPoint>();
            if (point != null)
            {
                list.Add(point);
            }
        }
        return list.ToArray();
    }
}
