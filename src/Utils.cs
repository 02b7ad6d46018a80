using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared helpers: float comparisons with a tolerance, angles, destroying and scene lookups.
/// </summary>
public static class Utils
{
    /// <summary>
    /// Tolerance of every float comparison here.
    /// </summary>
    public const float FloatEpislon = 0.0001f;

    public static bool IsEqual(float a, float b)
    {
        return System.Math.Abs(a - b) < FloatEpislon;
    }

    public static bool IsntEqual(float a, float b)
    {
        return !IsEqual(a, b);
    }

    /// <summary>
    /// True when any coordinate differs by the tolerance or more. The only vector overload:
    /// Vector2 arguments convert to Vector3 (a second overload would make mixed calls ambiguous).
    /// </summary>
    public static bool IsntEqual(Vector3 a, Vector3 b)
    {
        return IsntEqual(a.x, b.x) || IsntEqual(a.y, b.y) || IsntEqual(a.z, b.z);
    }

    /// <summary>
    /// a <= b, with a counted as equal within the tolerance.
    /// </summary>
    public static bool IsEqualOrLess(float a, float b)
    {
        return a < b || IsEqual(a, b);
    }

    public static bool IsZero(float a)
    {
        return IsEqual(a, 0f);
    }

    /// <summary>
    /// Angle in degrees, 0 up to 360, from reference to v, counter-clockwise as a z rotation:
    /// GetEuler((0, 1), (1, 0)) gives 90 and GetEuler((0, -1), (1, 0)) gives 270. A zero vector
    /// counts as pointing along x.
    /// </summary>
    public static float GetEuler(Vector2 v, Vector2 reference)
    {
        double radians = System.Math.Atan2(v.y, v.x) - System.Math.Atan2(reference.y, reference.x);
        return ToZero360((float)(radians * 180.0 / System.Math.PI));
    }

    /// <summary>
    /// Angle in degrees, 0 up to 360, from reference to v in the plane holding both, counted
    /// counter-clockwise as seen along z (the same sense as GetEuler on screen).
    /// </summary>
    public static float GetEuler3D(Vector3 v, Vector3 reference)
    {
        // cross = reference x v; its length is |r||v|sin, the dot product |r||v|cos.
        double cx = reference.y * v.z - reference.z * v.y;
        double cy = reference.z * v.x - reference.x * v.z;
        double cz = reference.x * v.y - reference.y * v.x;
        double dot = reference.x * v.x + reference.y * v.y + reference.z * v.z;
        double radians = System.Math.Atan2(System.Math.Sqrt(cx * cx + cy * cy + cz * cz), dot);
        float degrees = (float)(radians * 180.0 / System.Math.PI);
        if (cz < 0)
            degrees = 360f - degrees;
        return ToZero360(degrees);
    }

    static float ToZero360(float degrees)
    {
        return ((degrees % 360f) + 360f) % 360f;
    }

    /// <summary>
    /// Distance from p to the segment a-b (to the nearer end when p lies beyond it).
    /// </summary>
    public static float DistancePointLine2(Vector2 p, Vector2 a, Vector2 b)
    {
        float abx = b.x - a.x;
        float aby = b.y - a.y;
        float lengthSqr = abx * abx + aby * aby;
        float t = 0f;
        if (lengthSqr > 0f)
            t = Mathf.Clamp(((p.x - a.x) * abx + (p.y - a.y) * aby) / lengthSqr, 0f, 1f);
        float dx = p.x - (a.x + abx * t);
        float dy = p.y - (a.y + aby * t);
        return (float)System.Math.Sqrt(dx * dx + dy * dy);
    }

    /// <summary>
    /// Destroys at once, so the object leaves the hierarchy before the call returns. Null is
    /// ignored.
    /// </summary>
    public static void SafeDestroy(Object o)
    {
        if (o)
            Object.DestroyImmediate(o);
    }

    /// <summary>
    /// Sorts in place by ToSortLengthCartesian, nearest first.
    /// </summary>
    public static void SortPawns(List<Pawn> pawns)
    {
        pawns.Sort((a, b) => a.ToSortLengthCartesian.CompareTo(b.ToSortLengthCartesian));
    }

    public static Board FindBoard()
    {
        return Object.FindObjectOfType<Board>();
    }

    public static void InitPlatformVisibilitySwitchers()
    {
        // This build has one platform, so nothing is switched.
    }
}
