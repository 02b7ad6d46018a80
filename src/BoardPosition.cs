using System;
using UnityEngine;

/// <summary>
/// A position (or a step) on the board: x is the column, y the row. A value, as the scripts use it:
/// a copy changed (DropZoneGamePhaseZero.SetCarOnField) leaves the original alone.
/// </summary>
[Serializable]
public struct BoardPosition : BoardPosable
{
    public float x;
    public float y;

    public BoardPosition(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    /// <summary>
    /// Takes x and y of a world position; z is dropped.
    /// </summary>
    public BoardPosition(Vector3 v)
    {
        x = v.x;
        y = v.y;
    }

    /// <summary>
    /// (0, 0).
    /// </summary>
    public static BoardPosition zero
    {
        get { return new BoardPosition(0, 0); }
    }

    /// <summary>
    /// (-1, -1): the "no position" marker.
    /// </summary>
    public static BoardPosition mOnes
    {
        get { return new BoardPosition(-1, -1); }
    }

    /// <summary>
    /// Euclidean length: (3, 4) gives 5.
    /// </summary>
    public float LengthCartesian
    {
        get { return (float)Math.Sqrt(x * x + y * y); }
    }

    public void Set(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    public Vector2 ToVector2()
    {
        return new Vector2(x, y);
    }

    /// <summary>
    /// Angle in degrees, 0 up to 360, from reference to this vector, counter-clockwise as a z
    /// rotation; (0, 1).GetEuler((1, 0)) gives 90.
    /// </summary>
    public float GetEuler(BoardPosition reference)
    {
        return Utils.GetEuler(ToVector2(), reference.ToVector2());
    }

    /// <summary>
    /// Snaps both coordinates in place to the half-cell grid (the nearest multiple of 0.5), e.g.
    /// 2.3 becomes 2.5 and 2.1 becomes 2.
    /// </summary>
    public void RoundToHalf()
    {
        x = (float)Math.Floor(x * 2f + 0.5f) / 2f;
        y = (float)Math.Floor(y * 2f + 0.5f) / 2f;
    }

    /// <summary>
    /// LengthCartesian >= length, with Utils' tolerance.
    /// </summary>
    public bool IsEqualOrGraterCartesian(float length)
    {
        float l = LengthCartesian;
        return l > length || Utils.IsEqual(l, length);
    }

    public BoardPosition GetBoardPosition()
    {
        return this;
    }

    public static BoardPosition operator +(BoardPosition a, BoardPosition b)
    {
        return new BoardPosition(a.x + b.x, a.y + b.y);
    }

    /// <summary>
    /// Adds d to both coordinates, e.g. + 0.5 moves a field's corner to its centre.
    /// </summary>
    public static BoardPosition operator +(BoardPosition a, float d)
    {
        return new BoardPosition(a.x + d, a.y + d);
    }

    public static BoardPosition operator -(BoardPosition a, BoardPosition b)
    {
        return new BoardPosition(a.x - b.x, a.y - b.y);
    }

    public static bool operator ==(BoardPosition a, BoardPosition b)
    {
        return a.x == b.x && a.y == b.y;
    }

    public static bool operator !=(BoardPosition a, BoardPosition b)
    {
        return !(a == b);
    }

    public override bool Equals(object o)
    {
        return o is BoardPosition p && this == p;
    }

    public override int GetHashCode()
    {
        return x.GetHashCode() * 397 ^ y.GetHashCode();
    }

    public override string ToString()
    {
        return string.Format("({0}, {1})", x, y);
    }
}
