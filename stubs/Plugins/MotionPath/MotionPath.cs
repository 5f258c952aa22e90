// Stand-in for the MotionPath spline component: a Catmull-Rom curve through the control points, sampled by the fraction of its length travelled.
using System;
using UnityEngine;

public class MotionPath : MonoBehaviour
{
    /// <summary>The points the curve passes through, in order (in the space the caller uses).</summary>
    public Vector3[] controlPoints = new Vector3[0];

    const int SamplesPerSegment = 16;

    [NonSerialized] Vector3[] builtFrom;
    [NonSerialized] float[] sampleT;      // curve parameter of each sample, 0..segments
    [NonSerialized] float[] sampleLength; // length along the curve up to each sample
    [NonSerialized] float totalLength;

    /// <summary>Length of the curve; follows the current control points.</summary>
    public float length
    {
        get
        {
            if (!ReferenceEquals(builtFrom, controlPoints)) Rebuild();
            return totalLength;
        }
    }

    public void Init() { Rebuild(); }

    /// <summary>Measures the curve again from the control points.</summary>
    public void Rebuild()
    {
        builtFrom = controlPoints;
        var pts = controlPoints ?? new Vector3[0];
        int segments = Math.Max(pts.Length - 1, 0);
        int count = segments * SamplesPerSegment + 1;
        sampleT = new float[count];
        sampleLength = new float[count];
        totalLength = 0f;
        if (segments == 0) return;
        Vector3 prev = Evaluate(pts, 0f);
        for (int i = 1; i < count; i++)
        {
            float t = (float)i / SamplesPerSegment;
            Vector3 p = Evaluate(pts, t);
            totalLength += Vector3.Distance(prev, p);
            sampleT[i] = t;
            sampleLength[i] = totalLength;
            prev = p;
        }
    }

    /// <summary>The point at fraction t (0 start, 1 end, clamped) of the curve's length.</summary>
    public Vector3 PointOnNormalizedPath(float t)
    {
        var pts = controlPoints ?? new Vector3[0];
        if (pts.Length == 0) return Vector3.zero;
        if (pts.Length == 1) return pts[0];
        return Evaluate(pts, ParameterAt(t));
    }

    /// <summary>The direction of travel (unit length) at fraction t of the curve's length.</summary>
    public Vector3 NormalOnNormalizedPath(float t)
    {
        var pts = controlPoints ?? new Vector3[0];
        if (pts.Length < 2) return Vector3.forward;
        float u = ParameterAt(t);
        const float h = 0.001f;
        float segments = pts.Length - 1;
        Vector3 d = Evaluate(pts, Math.Min(u + h, segments)) - Evaluate(pts, Math.Max(u - h, 0f));
        return d.sqrMagnitude > 0f ? d.normalized : (pts[pts.Length - 1] - pts[0]).normalized;
    }

    /// <summary>Curve parameter (0..segments) at fraction t of the length.</summary>
    float ParameterAt(float t)
    {
        float total = length;
        int segments = controlPoints.Length - 1;
        t = Mathf.Clamp01(t);
        if (total <= 0f) return t * segments;
        float target = t * total;
        int i = Array.BinarySearch(sampleLength, target);
        if (i >= 0) return sampleT[i];
        i = ~i;
        if (i <= 0) return 0f;
        if (i >= sampleLength.Length) return segments;
        float a = sampleLength[i - 1], b = sampleLength[i];
        float f = b > a ? (target - a) / (b - a) : 0f;
        return sampleT[i - 1] + (sampleT[i] - sampleT[i - 1]) * f;
    }

    /// <summary>Catmull-Rom through the points; u in 0..points-1, end points repeated.</summary>
    static Vector3 Evaluate(Vector3[] pts, float u)
    {
        int last = pts.Length - 1;
        int seg = Math.Min((int)Math.Floor(u), last - 1);
        if (seg < 0) seg = 0;
        float s = u - seg;
        Vector3 p0 = pts[Math.Max(seg - 1, 0)], p1 = pts[seg], p2 = pts[seg + 1], p3 = pts[Math.Min(seg + 2, last)];
        float s2 = s * s, s3 = s2 * s;
        return 0.5f * ((2f * p1) + (-1f * p0 + p2) * s + (2f * p0 - 5f * p1 + 4f * p2 - p3) * s2 + (-1f * p0 + 3f * p1 - 3f * p2 + p3) * s3);
    }
}
