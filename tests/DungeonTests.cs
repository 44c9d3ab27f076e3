/*
 * Tests that dungeon generation from a template file repeats exactly under the same seed, places a
 * room's enemy groups on its enemy regions, and gives null when no room is marked as starting.
 * Room builds a square template filled with one tile type. File assembles four such rooms (a
 * starting one, a boss one, a plain one and a 3-wide one without hall markers) plus hall settings.
 * Cells keeps only the non-empty tiles of a generated map for comparison. The first two tests
 * reseed dRandom right before generating, so the outcome depends only on the seed and the file.
 */
using System.Collections.Generic;
using System.Linq;
using JalbeVia.Data;
using JalbeVia.Maps;
using JalbeVia.Maps.Dungeon;
using JalbeVia.Tools;
using Xunit;

namespace Tests
{
    public class DungeonTests
    {
        /// <summary>A square template of one tile type, with a hall marker in the middle of each side.</summary>
        private static RoomInfo Room(short tile, int size, bool starting = false, bool boss = false, bool markers = true)
        {
            var tiles = new short[size, size];
            for (var x = 0; x < size; x++)
            for (var y = 0; y < size; y++)
                tiles[x, y] = tile;
            // For size 9, mid is 4 and last is 8, so the markers sit at (4,0), (4,8), (0,4) and
            // (8,4).
            var mid = (short)(size / 2);
            var last = (short)(size - 1);
            // With markers off the room gets an empty region array; File uses this for the 3-wide
            // room.
            var regions = markers
                ? new[]
                {
                    new MapElement { Type = (short)RegionType.HallTop, X = mid, Y = 0, Width = 1, Height = 1 },
                    new MapElement { Type = (short)RegionType.HallBot, X = mid, Y = last, Width = 1, Height = 1 },
                    new MapElement { Type = (short)RegionType.HallLeft, X = 0, Y = mid, Width = 1, Height = 1 },
                    new MapElement { Type = (short)RegionType.HallRight, X = last, Y = mid, Width = 1, Height = 1 }
                }
                : new MapElement[0];
            return new RoomInfo(1)
            {
                Name = "room" + tile, Width = size, Height = size, Tiles = tiles, Starting = starting, Boss = boss,
                Objects = new MapElement[0], Regions = regions, EnemyGroups = new List<EnemyGroup>()
            };
        }

        /// <summary>
        /// A new file is built on each call, so a test can change its rooms without affecting the
        /// other tests.
        /// </summary>
        private static DgenFile File() => new DgenFile
        {
            MapName = "Test", DungeonLength = 4, BossRoomCount = 1, DispersionFactor = 50,
            HallHeight_Min = 3, HallHeight_Max = 5,
            Rooms = new[] { Room(1, 9, starting: true), Room(2, 9, boss: true), Room(3, 9), Room(4, 3, markers: false) },
            Halls = new[] { 3 }
        };

        /// <summary>
        /// Tiles of type 0 are dropped, so two maps are compared only on their placed cells.
        /// </summary>
        private static IEnumerable<MapElement> Cells(IMapReader map) => map.GetTiles().Cast<MapElement>().Where(t => t.Type != 0);

        [Fact]
        public void SameFileAndSeedBuildTheSameDungeon()
        {
            dRandom.SetSeed(1234);
            var first = DungeonGenerator.Generate(File());
            // The seed is set again so the second run draws the same random sequence as the first.
            dRandom.SetSeed(1234);
            var second = DungeonGenerator.Generate(File());

            Assert.NotNull(first);
            // The sequences are compared element by element, so the placed tiles must match in
            // both order and value.
            Assert.Equal(Cells(first), Cells(second));
            Assert.Equal(first.GetRegions(), second.GetRegions());
            // Types 1 and 2 come only from the starting and boss rooms, so both of those rooms
            // must have been placed.
            Assert.Contains(Cells(first), t => t.Type == 1);
            Assert.Contains(Cells(first), t => t.Type == 2);
        }

        [Fact]
        public void EnemyRegionsOfARoomGetItsEnemyGroupPlaced()
        {
            var file = File();
            var room = file.Rooms[0];
            // The two enemy regions at (2,2) and (6,6) both lie inside the 9-wide starting room.
            room.Regions = room.Regions.Concat(new[]
            {
                new MapElement { Type = (short)RegionType.Enemy, X = 2, Y = 2, Width = 1, Height = 1 },
                new MapElement { Type = (short)RegionType.Enemy, X = 6, Y = 6, Width = 1, Height = 1 }
            }).ToArray();
            room.EnemyGroups.Add(new EnemyGroup { Types = { 0x0601, 0x0602 } });
            dRandom.SetSeed(1234);

            var objects = DungeonGenerator.Generate(file).GetObjects().Select(o => o.Type).ToList();

            Assert.Contains((short)0x0601, objects);
            Assert.Contains((short)0x0602, objects);
        }

        [Fact]
        public void FileWithoutStartingRoomGivesNoDungeon()
        {
            var file = File();
            // This leaves none of the four rooms marked as starting.
            file.Rooms[0].Starting = false;

            Assert.Null(DungeonGenerator.Generate(file));
        }
    }
}
