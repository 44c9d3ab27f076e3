using System;

namespace JalbeVia.Geometry
{
    /// <summary>
    /// A whole-number grid position, such as a tile cell. Equal when X and Y are equal, so it
    /// works as a dictionary or set key.
    /// </summary>
    public struct IntPoint : IEquatable<IntPoint>
    {
        public static readonly IntPoint Zero = new IntPoint(0, 0);

        public int X;
        public int Y;

        public IntPoint(int x, int y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Both coordinates set to the same value.
        /// </summary>
        public IntPoint(int value)
        {
            X = value;
            Y = value;
        }

        /// <summary>
        /// Distance from the origin. For example (3, 4) gives 5.
        /// </summary>
        public float Length => (float)Math.Sqrt((double)X * X + (double)Y * Y);

        /// <summary>
        /// The same position as a GamePoint.
        /// </summary>
        public GamePoint ToPoint() => new GamePoint(X, Y);

        public static explicit operator GamePoint(IntPoint point) => new GamePoint(point.X, point.Y);

        public static IntPoint operator +(IntPoint a, IntPoint b) => new IntPoint(a.X + b.X, a.Y + b.Y);

        public static IntPoint operator -(IntPoint a, IntPoint b) => new IntPoint(a.X - b.X, a.Y - b.Y);

        public static bool operator ==(IntPoint a, IntPoint b) => a.X == b.X && a.Y == b.Y;

        public static bool operator !=(IntPoint a, IntPoint b) => !(a == b);

        public bool Equals(IntPoint other) => X == other.X && Y == other.Y;

        public override bool Equals(object obj) => obj is IntPoint other && Equals(other);

        public override int GetHashCode() => unchecked(X * 397 ^ Y);

        public override string ToString() => $"{{X:{X} Y:{Y}}}";
    }
}
