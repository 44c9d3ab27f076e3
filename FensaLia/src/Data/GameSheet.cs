namespace FensaLia.Data
{
    /// <summary>
    /// Where one asset's cells sit in the packed sheet textures: the page (texture) index and the
    /// asset's rectangle on it, in pixels. MaxX and MaxY are its right and bottom edges.
    /// </summary>
    public struct GameSheet
    {
        public int Page;
        public int X;
        public int Y;
        public int Width;
        public int Height;
        public int MaxX;
        public int MaxY;
    }
}
