using System;

namespace JalbeVia.Geometry
{
    /// <summary>
    /// A position in world units, also used as a 2D vector (offsets, directions).
    /// </summary>
    public struct GamePoint : IEquatable<GamePoint>
    {
        public static readonly GamePoint Zero = new GamePoint(0, 0);

        public float X;
        public float Y;

        public GamePoint(float x, float y)
        {
            X = x;
            Y = y;
        }

        public GamePoint(double x, double y)
        {
            X = (float)x;
            Y = (float)y;
        }

        /// <summary>
        /// Distance from the origin, so the length of the point taken as a vector.
        /// </summary>
        public float Length => (float)Math.Sqrt(X * X + Y * Y);

        /// <summary>
        /// Straight-line distance to another point. For example (0,0) to (3,4) is 5.
        /// </summary>
        public float Distance(GamePoint other)
        {
            var dx = other.X - X;
            var dy = other.Y - Y;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// The vector that leads from start to end, that is end - start.
        /// </summary>
        public static GamePoint From(GamePoint start, GamePoint end) => end - start;

        /// <summary>
        /// Each coordinate cut toward zero to a whole number, so (2.7, -1.2) gives (2, -1).
        /// </summary>
        public IntPoint ToInt() => new IntPoint((int)X, (int)Y);

        public static GamePoint operator +(GamePoint a, GamePoint b) => new GamePoint(a.X + b.X, a.Y + b.Y);

        public static GamePoint operator -(GamePoint a, GamePoint b) => new GamePoint(a.X - b.X, a.Y - b.Y);

        public static GamePoint operator -(GamePoint a) => new GamePoint(-a.X, -a.Y);

        public static GamePoint operator *(GamePoint a, float scale) => new GamePoint(a.X * scale, a.Y * scale);

        public static GamePoint operator *(float scale, GamePoint a) => new GamePoint(a.X * scale, a.Y * scale);

        public static GamePoint operator /(GamePoint a, float scale) => new GamePoint(a.X / scale, a.Y / scale);

        public static bool operator ==(GamePoint a, GamePoint b) => a.X == b.X && a.Y == b.Y;

        public static bool operator !=(GamePoint a, GamePoint b) => !(a == b);

        public bool Equals(GamePoint other) => X == other.X && Y == other.Y;

        public override bool Equals(object obj) => obj is GamePoint other && Equals(other);

        public override int GetHashCode() => unchecked(X.GetHashCode() * 397 ^ Y.GetHashCode());

        public override string ToString() => $"{{X:{X} Y:{Y}}}";
    }
}
