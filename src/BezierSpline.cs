/*
 * A path of cubic Bezier curves joined end to end, in this object's local space: points holds
 * 3 * n + 1 control points for n curves. t runs from 0 (first point) to 1 (last point) over the
 * whole path, each curve taking an equal share.
 */
using UnityEngine;

public class BezierSpline : MonoBehaviour
{
    public Vector3[] points = { new Vector3(1, 0, 0), new Vector3(2, 0, 0), new Vector3(3, 0, 0), new Vector3(4, 0, 0) };

    public int CurveCount
    {
        get { return (points.Length - 1) / 3; }
    }

    public Vector3 GetPoint(float t)
    {
        int i = CurveStart(ref t);
        return transform.TransformPoint(Bezier.GetPoint(points[i], points[i + 1], points[i + 2], points[i + 3], t));
    }

    public Vector3 GetVelocity(float t)
    {
        int i = CurveStart(ref t);
        return transform.TransformPoint(Bezier.GetFirstDerivative(points[i], points[i + 1], points[i + 2], points[i + 3], t)) - transform.position;
    }

    public Vector3 GetDirection(float t)
    {
        return GetVelocity(t).normalized;
    }

    // The index of the curve's first control point; t becomes the position on that curve.
    int CurveStart(ref float t)
    {
        if (t >= 1f)
        {
            t = 1f;
            return points.Length - 4;
        }
        t = Mathf.Clamp01(t) * CurveCount;
        int curve = (int)t;
        t -= curve;
        return curve * 3;
    }
}
