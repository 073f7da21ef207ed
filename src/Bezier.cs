/*
 * Evaluates a cubic Bezier curve and its tangent from four control points, clamping t to the range
 * 0 to 1 first.
 */
using UnityEngine;

static class Bezier {

    /// <summary>
    /// Uses the Bernstein weights; at t = 0.5 they are 0.125, 0.375, 0.375 and 0.125, which gives
    /// (p0 + 3p1 + 3p2 + p3) / 8.
    /// </summary>
    public static Vector3 GetPoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t) {
        t = Mathf.Clamp01(t);
        float oneMinusT = 1f - t;
        return
            oneMinusT * oneMinusT * oneMinusT * p0 +
            3f * oneMinusT * oneMinusT * t * p1 +
            3f * oneMinusT * t * t * p2 +
            t * t * t * p3;
    }

    /// <summary>
    /// At t = 0 this gives 3(p1 − p0), so the tangent starts out pointing toward p1.
    /// </summary>
    public static Vector3 GetFirstDerivative (Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t) {
        t = Mathf.Clamp01(t);
        float oneMinusT = 1f - t;
        return
            3f * oneMinusT * oneMinusT * (p1 - p0) +
            6f * oneMinusT * t * (p2 - p1) +
            3f * t * t * (p3 - p2);
    }
}
