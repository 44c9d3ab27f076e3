using System.Collections.Generic;

namespace JalbeVia.Maps
{
    /// <summary>
    /// Turns a map given cell by cell into rmap form, where runs of the same tile become
    /// rectangles.
    /// </summary>
    public static class RmapConverter
    {
        /// <summary>
        /// Merges the tiles (one entry per cell, type 0 meaning none) into rectangles of one type,
        /// at most 255 by 255 cells. Going row by row, each cell not yet covered starts a
        /// rectangle that grows right while the type matches, then down while the whole row
        /// below matches. Objects and regions are kept as they are.
        /// </summary>
        public static RmapReader Convert(int width, int height, MapElement[] tiles, MapElement[] objects,
            MapElement[] regions)
        {
            var types = new short[width, height];
            foreach (var tile in tiles)
                types[tile.X, tile.Y] = tile.Type;

            var covered = new bool[width, height];
            var merged = new List<MapElement>();
            for (var y = 0; y < height; y++)
            for (var x = 0; x < width; x++)
            {
                var type = types[x, y];
                if (type == 0 || covered[x, y])
                    continue;

                var w = 1;
                while (w < byte.MaxValue && x + w < width && types[x + w, y] == type && !covered[x + w, y])
                    w++;

                var h = 1;
                while (h < byte.MaxValue && y + h < height && RowMatches(types, covered, x, y + h, w, type))
                    h++;

                for (var cy = y; cy < y + h; cy++)
                for (var cx = x; cx < x + w; cx++)
                    covered[cx, cy] = true;

                merged.Add(new MapElement
                {
                    Type = type,
                    X = (short)x,
                    Y = (short)y,
                    Width = (byte)w,
                    Height = (byte)h
                });
            }

            return new RmapReader(width, height, objects, merged.ToArray(), regions);
        }

        private static bool RowMatches(short[,] types, bool[,] covered, int x, int y, int width, short type)
        {
            for (var i = x; i < x + width; i++)
                if (types[i, y] != type || covered[i, y])
                    return false;
            return true;
        }
    }
}
