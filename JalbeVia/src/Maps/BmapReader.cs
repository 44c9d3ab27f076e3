namespace JalbeVia.Maps
{
    /// <summary>
    /// A map held in memory: a width by height tile grid plus object and region lists. TL and BR
    /// are the top-left and bottom-right corners of the used area.
    /// </summary>
    public class BmapReader : IMapReader
    {
        private readonly int _width;
        private readonly int _height;
        private readonly MapElement[,] _tiles;
        private readonly MapElement[] _objects;
        private readonly MapElement[] _regions;

        public MapElement TL { get; }
        public MapElement BR { get; }

        public BmapReader(int width, int height, MapElement[,] tiles, MapElement[] objects, MapElement[] regions,
            MapElement tl, MapElement br)
        {
            _width = width;
            _height = height;
            _tiles = tiles;
            _objects = objects;
            _regions = regions;
            TL = tl;
            BR = br;
        }

        public int GetWidth() => _width;

        public int GetHeight() => _height;

        /// <summary>
        /// Indexed [x, y]; a cell without a tile holds an unset element (type 0).
        /// </summary>
        public MapElement[,] GetTiles() => _tiles;

        public MapElement[] GetObjects() => _objects;

        public MapElement[] GetRegions() => _regions;
    }
}
