using UnityEngine;

namespace talnorio.Util
{
    /// <summary>
    /// Points on Bezier curves for flight paths; t runs from 0 (first point) to 1 (last point).
    /// </summary>
    public static class Bezier
    {
        /// <summary>Quadratic curve through p0 and p2, pulled toward p1.</summary>
        public static Vector3 BezierCurve(float t, Vector3 p0, Vector3 p1, Vector3 p2)
        {
            float u = 1f - t;
            return u * u * p0 + 2f * u * t * p1 + t * t * p2;
        }

        /// <summary>Cubic curve through p0 and p3, pulled toward p1 and p2.</summary>
        public static Vector3 BezierCurve(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
        {
            float u = 1f - t;
            return u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
        }
    }
}
