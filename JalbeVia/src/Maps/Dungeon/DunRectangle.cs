namespace JalbeVia.Maps.Dungeon
{
    /// <summary>
    /// A cell rectangle used for dungeon hit tests. It covers X to X + Width - 1 and Y to
    /// Y + Height - 1, so rectangles that only touch at an edge do not intersect.
    /// </summary>
    public struct DunRectangle
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        public DunRectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// True when the two rectangles share at least one cell. For example (0,0,4,4) and
        /// (3,3,2,2) share cell (3,3); (0,0,4,4) and (4,0,2,2) share none.
        /// </summary>
        public bool IntersectsWith(DunRectangle rect)
        {
            return rect.X < X + Width && X < rect.X + rect.Width &&
                   rect.Y < Y + Height && Y < rect.Y + rect.Height;
        }

        public override string ToString() => $"{{X:{X} Y:{Y} Width:{Width} Height:{Height}}}";
    }
}
