using System.IO;
using JalbeVia.Tools;

namespace JalbeVia.Maps
{
    /// <summary>
    /// Reads an rmap file: a map whose tiles are stored as rectangles of one type, so a large
    /// area of the same ground is a single entry. The layout (little-endian) is the map width and
    /// height as ints, then the objects, the tiles and the regions, each list an int count
    /// followed by its entries; an entry is Type, X and Y as shorts, then Width and Height as
    /// bytes. Write produces this layout. A Width or Height of 0 counts as 1.
    /// </summary>
    public class RmapReader : IMapReader
    {
        private readonly int _width;
        private readonly int _height;
        private readonly MapElement[] _objects;
        private readonly MapElement[] _tileList;
        private readonly MapElement[] _regions;
        private MapElement[,] _tiles;

        public MapElement TL { get; private set; }
        public MapElement BR { get; private set; }

        public RmapReader(Stream stream)
        {
            var r = new ByteReader(stream);
            _width = r.ReadInt32();
            _height = r.ReadInt32();
            _objects = ReadElements(r);
            _tileList = ReadElements(r);
            _regions = ReadElements(r);
            SetCorners();
        }

        internal RmapReader(int width, int height, MapElement[] objects, MapElement[] tiles, MapElement[] regions)
        {
            _width = width;
            _height = height;
            _objects = objects;
            _tileList = tiles;
            _regions = regions;
            SetCorners();
        }

        public int GetWidth() => _width;

        public int GetHeight() => _height;

        /// <summary>
        /// Indexed [x, y]; every cell a tile rectangle covers holds that rectangle's entry, and a
        /// cell without a tile holds an unset entry (type 0).
        /// </summary>
        public MapElement[,] GetTiles()
        {
            if (_tiles != null)
                return _tiles;

            var tiles = new MapElement[_width, _height];
            foreach (var tile in _tileList)
            {
                for (var y = tile.Y; y < tile.Y + Size(tile.Height); y++)
                for (var x = tile.X; x < tile.X + Size(tile.Width); x++)
                    tiles[x, y] = tile;
            }

            _tiles = tiles;
            return tiles;
        }

        public MapElement[] GetObjects() => _objects;

        public MapElement[] GetRegions() => _regions;

        /// <summary>
        /// Writes a map in the rmap layout; the arguments come in the order the map editor's save
        /// hands them over.
        /// </summary>
        public static void Write(Stream stream, int width, int height, MapElement[] objects, MapElement[] tiles,
            MapElement[] regions)
        {
            var w = new ByteWriter(stream);
            w.Write(width);
            w.Write(height);
            WriteElements(w, objects);
            WriteElements(w, tiles);
            WriteElements(w, regions);
            w.Flush();
        }

        private static int Size(byte size) => size == 0 ? 1 : size;

        /// <summary>
        /// TL and BR are the top-left and bottom-right cells covered by tiles; both are (0, 0)
        /// when there are none.
        /// </summary>
        private void SetCorners()
        {
            if (_tileList.Length == 0)
                return;

            int minX = int.MaxValue, minY = int.MaxValue, maxX = int.MinValue, maxY = int.MinValue;
            foreach (var tile in _tileList)
            {
                if (tile.X < minX)
                    minX = tile.X;
                if (tile.Y < minY)
                    minY = tile.Y;
                if (tile.X + Size(tile.Width) - 1 > maxX)
                    maxX = tile.X + Size(tile.Width) - 1;
                if (tile.Y + Size(tile.Height) - 1 > maxY)
                    maxY = tile.Y + Size(tile.Height) - 1;
            }

            TL = new MapElement { X = (short)minX, Y = (short)minY };
            BR = new MapElement { X = (short)maxX, Y = (short)maxY };
        }

        private static MapElement[] ReadElements(ByteReader r)
        {
            var elements = new MapElement[r.ReadInt32()];
            for (var i = 0; i < elements.Length; i++)
            {
                elements[i] = new MapElement
                {
                    Type = r.ReadInt16(),
                    X = r.ReadInt16(),
                    Y = r.ReadInt16(),
                    Width = r.ReadByte(),
                    Height = r.ReadByte()
                };
            }

            return elements;
        }

        private static void WriteElements(ByteWriter w, MapElement[] elements)
        {
            w.Write(elements.Length);
            foreach (var element in elements)
            {
                w.Write(element.Type);
                w.Write(element.X);
                w.Write(element.Y);
                w.Write(element.Width);
                w.Write(element.Height);
            }
        }
    }
}
