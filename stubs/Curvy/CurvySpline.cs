// Small working replacement for Curvy's CurvySpline: child control points, a Catmull-Rom curve with a distance table and a non-flipping orientation.
using System.Collections.Generic;
using UnityEngine;

public class CurvySpline : MonoBehaviour
{
    const int Steps = 32; // samples per segment
    List<CurvySplineSegment> points;
    readonly List<CurvySplineSegment> segments = new List<CurvySplineSegment>();
    // Spline-local control points and samples; queries turn them into world space.
    Vector3[] cps = new Vector3[0];
    float[] dist = { 0 };
    Quaternion[] rots = { Quaternion.identity };
    bool initialized;

    public List<CurvySplineSegment> ControlPoints {
        get {
            if (points == null) {
                points = new List<CurvySplineSegment>();
                foreach (Transform child in transform) {
                    CurvySplineSegment cp = child.GetComponent<CurvySplineSegment>();
                    if (cp != null)
                        points.Add(cp);
                }
            }
            return points;
        }
    }

    public List<CurvySplineSegment> Segments { get { return segments; } }
    public int Count { get { return ControlPoints.Count; } }
    public CurvySplineSegment LastVisibleControlPoint { get { return Count > 0 ? points[Count - 1] : null; } }
    public bool IsInitialized { get { return initialized; } }
    public float Length { get { return dist[dist.Length - 1]; } }

    // The new point starts at the spline's origin.
    public CurvySplineSegment Add()
    {
        int n = Count;
        GameObject go = new GameObject("CP" + n);
        go.transform.SetParent(transform, false);
        CurvySplineSegment cp = go.AddComponent<CurvySplineSegment>();
        points.Add(cp);
        return cp;
    }

    public void Clear()
    {
        foreach (CurvySplineSegment cp in ControlPoints)
            if (cp != null)
                Destroy(cp.gameObject);
        points.Clear();
    }

    public void RefreshImmediately()
    {
        ControlPoints.RemoveAll(cp => cp == null);
        int n = points.Count;
        cps = new Vector3[n];
        for (int i = 0; i < n; i++)
            cps[i] = points[i].transform.localPosition;
        int m = n > 1 ? (n - 1) * Steps + 1 : 1;
        dist = new float[m];
        rots = new Quaternion[m];
        rots[0] = Quaternion.identity;
        Vector3 up = Vector3.up, prev = Vector3.zero;
        for (int i = 0; i < m && n > 1; i++) {
            float u = (float)i / Steps;
            Vector3 p = Eval(u, false), t = Eval(u, true).normalized;
            if (i > 0)
                dist[i] = dist[i - 1] + Vector3.Distance(prev, p);
            prev = p;
            // Carry the up vector along by removing its part along the new tangent.
            Vector3 next = (up - Vector3.Dot(up, t) * t).normalized;
            if (next != Vector3.zero)
                up = next;
            rots[i] = Quaternion.LookRotation(t, up);
        }
        segments.Clear();
        for (int i = 0; i < n - 1; i++)
            segments.Add(points[i]);
        initialized = true;
    }

    // Catmull-Rom at u in control point units (0..n-1): the point, or its derivative.
    Vector3 Eval(float u, bool derivative)
    {
        int n = cps.Length;
        if (n < 2)
            return derivative ? Vector3.forward : (n == 1 ? cps[0] : Vector3.zero);
        int i = Mathf.Clamp((int)u, 0, n - 2);
        float t = u - i;
        Vector3 p1 = cps[i], p2 = cps[i + 1];
        Vector3 p0 = i > 0 ? cps[i - 1] : 2 * p1 - p2;
        Vector3 p3 = i + 2 < n ? cps[i + 2] : 2 * p2 - p1;
        Vector3 b = p2 - p0, c = 2 * p0 - 5 * p1 + 4 * p2 - p3, d = 3 * p1 - p0 - 3 * p2 + p3;
        if (derivative)
            return 0.5f * (b + 2 * t * c + 3 * t * t * d);
        return 0.5f * (2 * p1 + t * (b + t * (c + t * d)));
    }

    float ToU(float tf)
    {
        return Mathf.Clamp01(tf) * Mathf.Max(cps.Length - 1, 0);
    }

    public Vector3 Interpolate(float tf)
    {
        return transform.TransformPoint(Eval(ToU(tf), false));
    }

    public Vector3 InterpolateByDistance(float distance)
    {
        return Interpolate(DistanceToTF(distance));
    }

    public Vector3 GetTangent(float tf)
    {
        return (transform.rotation * Eval(ToU(tf), true)).normalized;
    }

    public Quaternion GetOrientationFast(float tf)
    {
        float f = ToU(tf) * Steps;
        int i = Mathf.Min((int)f, rots.Length - 1);
        Quaternion q = i + 1 < rots.Length ? Quaternion.Slerp(rots[i], rots[i + 1], f - i) : rots[i];
        return transform.rotation * q;
    }

    public float TFToDistance(float tf)
    {
        float f = ToU(tf) * Steps;
        int i = Mathf.Min((int)f, dist.Length - 1);
        return i + 1 < dist.Length ? Mathf.Lerp(dist[i], dist[i + 1], f - i) : dist[i];
    }

    public float DistanceToTF(float distance)
    {
        int last = dist.Length - 1;
        if (last == 0 || distance <= 0)
            return 0;
        if (distance >= dist[last])
            return 1;
        int lo = 0, hi = last;
        while (hi - lo > 1) {
            int mid = (lo + hi) / 2;
            if (dist[mid] <= distance)
                lo = mid;
            else
                hi = mid;
        }
        float span = dist[hi] - dist[lo];
        float f = lo + (span > 0 ? (distance - dist[lo]) / span : 0);
        return f / last;
    }
}

public class CurvySplineSegment : MonoBehaviour
{
    // World position: HyperspaceGenerator assigns a world position plus an offset.
    public Vector3 Position { set { transform.position = value; } }
    public Transform Transform { get { return transform; } }
}

// Curvy's mesh builder: builds no mesh here.
public class SplinePathMeshBuilder : MonoBehaviour
{
    public void Refresh() { }
}
