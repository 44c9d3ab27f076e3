using System.Collections.Generic;
using JalbeVia.Data;
using Newtonsoft.Json;

namespace JalbeVia.Maps.Dungeon
{
    /// <summary>
    /// One room or hall template of a dungeon file: its tiles, objects and regions relative to
    /// its own top-left cell, plus its flags. Tiles, RegionMap and ObjectMap are indexed [x, y].
    /// RegionMap and ObjectMap are built from Regions and Objects when first read, unless they
    /// were set directly; they are not saved, since Regions and Objects hold the same data.
    /// As an IMapReader it can be loaded into the map editor.
    /// </summary>
    public class RoomInfo : IMapReader
    {
        public int Version;
        public string Name;
        public RoomShape Shape;
        public SampleWrapMode WrapMode;
        public List<EnemyGroup> EnemyGroups;

        public int Width;
        public int Height;

        public short[,] Tiles;
        public MapElement[] Objects;
        public MapElement[] Regions;

        public bool Starting;
        public bool Boss;
        /// <summary>
        /// Relative chance of this room when a starting or boss room is picked.
        /// </summary>
        public int Weight;

        private RegionType[,] _regionMap;
        private List<short>[,] _objectMap;

        public RoomInfo(int version)
        {
            Version = version;
        }

        /// <summary>
        /// The region of each cell; cells without one hold 0.
        /// </summary>
        [JsonIgnore]
        public RegionType[,] RegionMap
        {
            get
            {
                if (_regionMap == null)
                {
                    var map = new RegionType[Width, Height];
                    foreach (var region in Regions)
                        map[region.X, region.Y] = (RegionType)region.Type;
                    _regionMap = map;
                }

                return _regionMap;
            }
            set => _regionMap = value;
        }

        /// <summary>
        /// The object types of each cell in placing order; cells without objects hold null.
        /// </summary>
        [JsonIgnore]
        public List<short>[,] ObjectMap
        {
            get
            {
                if (_objectMap == null)
                {
                    var map = new List<short>[Width, Height];
                    foreach (var obj in Objects)
                    {
                        if (map[obj.X, obj.Y] == null)
                            map[obj.X, obj.Y] = new List<short>();
                        map[obj.X, obj.Y].Add(obj.Type);
                    }

                    _objectMap = map;
                }

                return _objectMap;
            }
            set => _objectMap = value;
        }

        [JsonIgnore]
        public MapElement TL => new MapElement();

        [JsonIgnore]
        public MapElement BR => new MapElement { X = (short)(Width - 1), Y = (short)(Height - 1) };

        public int GetWidth() => Width;

        public int GetHeight() => Height;

        /// <summary>
        /// A 1 by 1 element for every cell with a tile; cells without one hold an unset element.
        /// </summary>
        public MapElement[,] GetTiles()
        {
            var tiles = new MapElement[Width, Height];
            for (var y = 0; y < Height; y++)
            for (var x = 0; x < Width; x++)
            {
                var type = Tiles[x, y];
                if (type == 0)
                    continue;
                tiles[x, y] = new MapElement
                {
                    Type = type,
                    X = (short)x,
                    Y = (short)y,
                    Width = 1,
                    Height = 1
                };
            }

            return tiles;
        }

        public MapElement[] GetObjects() => Objects;

        public MapElement[] GetRegions() => Regions;
    }
}
