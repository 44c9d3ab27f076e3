namespace JalbeVia.Maps
{
    /// <summary>
    /// One tile, object or region entry of a map: its type and the cell block it covers, from
    /// (X, Y) over Width by Height cells. A value type, so an unset entry is type 0 at (0, 0)
    /// covering no cells.
    /// </summary>
    public struct MapElement
    {
        public short Type;
        public short X;
        public short Y;
        public byte Width;
        public byte Height;

        public override string ToString() => $"{{Type:{Type} X:{X} Y:{Y} Width:{Width} Height:{Height}}}";
    }
}
