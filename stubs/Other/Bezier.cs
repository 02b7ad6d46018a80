// Stand-in for the third-party Bezier curve components (BezierCurve, BezierPoint), written for this
// project from how Car.cs uses them: a curve through its child points, each point with two mirrored
// handles, evaluated as cubic Bezier segments.
using System.Linq;
using UnityEngine;

public class BezierPoint : MonoBehaviour
{
    public BezierCurve curve;
    [SerializeField] Vector3 m_Handle1;

    /// <summary>The handle towards the previous point; handle2 is its mirror.</summary>
    public Vector3 handle1
    {
        get { return m_Handle1; }
        set { m_Handle1 = value; }
    }

    public Vector3 handle2
    {
        get { return -m_Handle1; }
        set { m_Handle1 = -value; }
    }
}

public class BezierCurve : MonoBehaviour
{
    /// <summary>The point at t (0..1) along the curve, the segments between its points sharing t evenly.</summary>
    public Vector3 GetPointAt(float t)
    {
        BezierPoint[] points = GetComponentsInChildren<BezierPoint>(true).Where(p => p.curve == this).ToArray();
        if (points.Length == 0)
            return transform.position;
        if (points.Length == 1)
            return points[0].transform.position;
        float scaled = Mathf.Clamp01(t) * (points.Length - 1);
        int i = Mathf.Min(Mathf.FloorToInt(scaled), points.Length - 2);
        float u = scaled - i, v = 1f - u;
        Vector3 p0 = points[i].transform.position;
        Vector3 p3 = points[i + 1].transform.position;
        Vector3 p1 = p0 + points[i].handle2;
        Vector3 p2 = p3 + points[i + 1].handle1;
        return v * v * v * p0 + 3f * v * v * u * p1 + 3f * v * u * u * p2 + u * u * u * p3;
    }
}
