/*
 * Holds a board cell as two signed bytes for the AI look-ahead and converts it to and from the
 * float BoardPosition and Vector2; Set copies values into an existing instance, and IsEqual and
 * the minus operator work coordinate by coordinate.
 */
using System;
using UnityEngine;

namespace MCPathFinder
{
    /// <summary>
    /// Compact whole-cell board position for the AI look-ahead; the board must fit in -128..127.
    /// </summary>
    public class BoardPos
    {
        public sbyte x;
        public sbyte y;

        public BoardPos()
        {
        }

        public BoardPos(int x, int y)
        {
            this.x = (sbyte)x;
            this.y = (sbyte)y;
        }

        /// <summary>
        /// Fractions are cut off.
        /// </summary>
        public BoardPos(BoardPosition bp)
        {
            // The float-to-sbyte cast truncates toward zero, so 2.7 becomes 2 and -1.5 becomes -1.
            x = (sbyte)bp.x;
            y = (sbyte)bp.y;
        }

        /// <summary>
        /// Euclidean length: (3, 4) gives 5.
        /// </summary>
        public float LengthCartesian
        {
            // The sbyte values are promoted to int before multiplying, so (-128, -128) sums to
            // 32768 without overflow.
            get { return (float)Math.Sqrt(x * x + y * y); }
        }

        public void Set(BoardPos other)
        {
            x = other.x;
            y = other.y;
        }

        public void Set(int x, int y)
        {
            this.x = (sbyte)x;
            this.y = (sbyte)y;
        }

        /// <summary>
        /// Compares coordinates; == is not overloaded for this class, so it would compare
        /// references instead.
        /// </summary>
        public bool IsEqual(BoardPos other)
        {
            return x == other.x && y == other.y;
        }

        public Vector2 ToVector2()
        {
            return new Vector2(x, y);
        }

        public BoardPosition ToBoardPosition()
        {
            return new BoardPosition(x, y);
        }

        public static BoardPos operator -(BoardPos a, BoardPos b)
        {
            return new BoardPos(a.x - b.x, a.y - b.y);
        }

        public override string ToString()
        {
            return string.Format("({0}, {1})", x, y);
        }
    }
}
