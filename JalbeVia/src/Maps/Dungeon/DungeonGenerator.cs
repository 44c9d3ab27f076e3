/*
 * Builds a random dungeon layout on a fixed 1024 by 1024 grid from a DgenFile's room templates,
 * then flattens it into a BmapReader. The constructor sorts non-starting, non-boss templates by
 * the hall directions they offer, into hall templates and room templates. Generate clears the
 * buffers and places the starting room. It grows branches with ExpandLine and ExpandRoom until the
 * boss count is met or the loop limits run out, then makes three more growth passes, hit-testing
 * every candidate hall and room before adding it to _rooms and _connections. Rasterize copies each
 * placed template into the shared _tiles, _objects and _regions grids, and CompileBuffers turns
 * them into map elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalbeVia.Data;
using JalbeVia.Geometry;
using JalbeVia.Maps.Dungeon.TileMasks;
using JalbeVia.Tools;

namespace JalbeVia.Maps.Dungeon {
    /// <summary>
    /// Holds per-run state in instance fields; each Generate call resets them through ClearBuffers,
    /// so one instance should not run two generations at once.
    /// </summary>
    public class DungeonGenerator {
        /// <summary>
        /// Hall templates keyed by each direction they offer; filled once in the constructor and
        /// read by CreateHall, which indexes it directly.
        /// </summary>
        private readonly Dictionary<Direction, List<RoomInfo>> _directionToHall = new ();

        /// <summary>
        /// Room templates keyed by the directions of their hall regions; CreateRoom looks up the
        /// side facing back toward the hall, so any room it returns has a connector on that side.
        /// </summary>
        private readonly Dictionary<Direction, List<RoomInfo>> _directionToRoom = new ();
        private readonly Func<string, IPointChecker> _pointChecker;
        /// <summary>
        /// Boss rooms placed in the current run; it drives the Generate loop and stops ExpandRoom
        /// from adding boss rooms once it equals File.BossRoomCount.
        /// </summary>
        private int _bossCount;

        private List<Connector> _connections;
        private List<short>[,] _objects;
        private RegionType[,] _regions;
        private List<Room> _rooms;
        private short[,] _tiles;

        /// <summary>
        /// Grid size used by every buffer, every bounds check and the mask coordinate scaling.
        /// </summary>
        private static readonly int Dungeon_Width = 1024;
        private static readonly int Dungeon_Height = 1024;
        public DgenFile File;

        /// <summary>
        /// Indexes the templates by connection direction so later random picks can find one that
        /// fits a given side.
        /// </summary>
        public DungeonGenerator(DgenFile file, Func<string, IPointChecker> pointChecker) {
            File = file;
            _pointChecker = pointChecker;

            for (var i = 0; i < file.Rooms.Length; i++) {
                var room = file.Rooms[i];

                // Sorting the room based on its connection directions
                if (room.Starting)
                    continue;
                if (room.Boss)
                    continue; // ignoring boss rooms

                // The set lets each direction be registered once per template even when many cells
                // carry the same hall region; infos.Add returns false on repeats, so the else-if
                // chain does nothing more. A template with three HallTop cells and two HallLeft
                // cells is listed once under Up and once under Left.
                var infos = new HashSet<Direction>();
                if (file.Halls.Contains(i)) {
                    // A hall template with no regions is listed under all four directions.
                    if (room.Regions.Length == 0) {
                        for (var j = 0; j < 4; j++)
                            AddHallInfoDirection(room, (Direction) j);
                    }
                    else {
                        for (var y = 0; y < room.Height; y++)
                        for (var x = 0; x < room.Width; x++) {
                            var reg = room.RegionMap[x, y];
                            if (reg == RegionType.HallBot && infos.Add(Direction.Down))
                                AddHallInfoDirection(room, Direction.Down);
                            else if (reg == RegionType.HallTop && infos.Add(Direction.Up))
                                AddHallInfoDirection(room, Direction.Up);
                            else if (reg == RegionType.HallRight && infos.Add(Direction.Right))
                                AddHallInfoDirection(room, Direction.Right);
                            else if (reg == RegionType.HallLeft && infos.Add(Direction.Left))
                                AddHallInfoDirection(room, Direction.Left);
                        }
                    }
                }
                else {
                    // Non-hall templates go to _directionToRoom; one with no hall regions is never
                    // listed, so it can only appear as a starting or boss room.
                    for (var y = 0; y < room.Height; y++)
                    for (var x = 0; x < room.Width; x++) {
                        var reg = room.RegionMap[x, y];
                        if (reg == RegionType.HallBot && infos.Add(Direction.Down))
                            AddInfoDirection(room, Direction.Down);
                        else if (reg == RegionType.HallTop && infos.Add(Direction.Up))
                            AddInfoDirection(room, Direction.Up);
                        else if (reg == RegionType.HallRight && infos.Add(Direction.Right))
                            AddInfoDirection(room, Direction.Right);
                        else if (reg == RegionType.HallLeft && infos.Add(Direction.Left))
                            AddInfoDirection(room, Direction.Left);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null if generation throws, including the exception Generate raises after too
        /// many loop passes; Dispose runs either way and reallocates the buffers.
        /// </summary>
        public static BmapReader Generate(DgenFile file, Func<string, IPointChecker> pointChecker = null) {
            pointChecker = null;
            var generator = new DungeonGenerator(file, pointChecker);
            try {
                return generator.Generate();
            }
            catch (Exception) {
                // Catching the exception here, so the stack trace won't reach the client.
            }
            finally {
                generator.Dispose();
            }

            // Reached only when the instance Generate threw.
            return null;
        }

        /// <summary>
        /// Appends the template to the list for dir, creating the list on first use.
        /// </summary>
        private void AddInfoDirection(RoomInfo info, Direction dir) {
            if (!_directionToRoom.TryGetValue(dir, out var ls)) {
                ls = new List<RoomInfo>();
                _directionToRoom[dir] = ls;
            }

            ls.Add(info);
        }

        private void AddHallInfoDirection(RoomInfo info, Direction dir) {
            if (!_directionToHall.TryGetValue(dir, out var ls)) {
                ls = new List<RoomInfo>();
                _directionToHall[dir] = ls;
            }

            ls.Add(info);
        }
        public void Dispose() {
            ClearBuffers();
        }
        /// <summary>
        /// Allocates fresh grids, drops the From/To links of the old connectors and zeroes the boss
        /// count; Generate depends on this running first because the grids are created here.
        /// </summary>
        private void ClearBuffers() {
            _tiles = new short[Dungeon_Width, Dungeon_Height];
            _objects = new List<short>[Dungeon_Width, Dungeon_Height];
            _regions = new RegionType[Dungeon_Width, Dungeon_Height];
            _rooms = new List<Room>();
            if (_connections != null)
                foreach (var con in _connections)
                    con.Dispose();

            _connections = new List<Connector>();
            _bossCount = 0;
        }

        /// <summary>
        /// Walks every cell and emits 1x1 MapElements: a non-zero tile goes into the tile array at
        /// the same index, each object id becomes its own element (a cell with two ids yields two
        /// entries), and each non-zero region value becomes one region element.
        /// </summary>
        private BmapReader CompileBuffers() {
            var tiles = new MapElement[Dungeon_Width, Dungeon_Height];
            var objects = new List<MapElement>();
            var regions = new List<MapElement>();

            var start = new MapElement();
            var end = new MapElement();

            for (var y = 0; y < Dungeon_Height; y++) {
                for (var x = 0; x < Dungeon_Width; x++) {
                    // Processing tile data
                    var id = _tiles[x, y];
                    if (id != 0) {
                        tiles[x, y] = new MapElement {
                            Type = id,
                            X = (short) x,
                            Y = (short) y,
                            Width = 1,
                            Height = 1
                        };

                        var el = tiles[x, y];
                        if (el.X <= start.X)
                            start.X = (short) x;
                        if (el.Y <= start.Y)
                            start.Y = (short) y;
                        if (el.X >= end.X)
                            end.X = (short) x;
                        if (el.Y >= end.Y)
                            end.Y = (short) y;
                    }

                    // Processing object data
                    var ids = _objects[x, y];
                    if (ids?.Count > 0)
                        foreach (var objId in ids)
                            objects.Add(new MapElement {
                                Type = objId,
                                X = (short) x,
                                Y = (short) y,
                                Width = 1,
                                Height = 1
                            });

                    id = (short) _regions[x, y];
                    if (id != 0)
                        regions.Add(new MapElement {
                            Type = id,
                            X = (short) x,
                            Y = (short) y,
                            Width = 1,
                            Height = 1
                        });
                }
            }

            return new BmapReader(Dungeon_Width, Dungeon_Height, tiles, objects.ToArray(), regions.ToArray(),
                start, end);
        }

        /// <summary>
        /// Runs in three phases: a boss phase that adds at most one room per ExpandLine call, three
        /// fill passes, then rasterizing and compiling.
        /// </summary>
        public BmapReader Generate() {
            ClearBuffers();

            var startFile = File.PickRandomRoom(DgenFile.RoomType.Starting);
            var startRoom = CreateRoom(startFile, true);
            var rootRoom = PlaceStartingRoom(startRoom);
            rootRoom.Rect = new DunRectangle(rootRoom.X, rootRoom.Y, rootRoom.Width, rootRoom.Height);
            _rooms.Add(rootRoom);

            // dungeon attempts
            var attempts = 20;
            var lastBossCount = 0;
            var ret = 0;
            var prog = 0;
            while (_bossCount < File.BossRoomCount && attempts > 0) {
                if ((ret += ExpandLine(rootRoom, 0, 1, 1f, true)) == 0)
                    attempts--;
                // After each new boss room every room gets a fresh direction order, so the next
                // growth tries branches in a new order.
                if (_bossCount != lastBossCount) {
                    lastBossCount = _bossCount;
                    RemakeRands();
                }

                // prog counts loop passes; the pass after the hundred and first throws.
                if (prog++ > 100)
                    throw new Exception($"Failed to generate dungeon {GetType()}");
            }

            // Fill budget per pass, truncated: a DungeonLength of 10 gives 13. DispersionFactor is
            // a percentage, so 60 becomes 0.6, the value each direction's random check in
            // ExpandRoom is compared against.
            var len = (int) (File.DungeonLength * 1.3);
            var dispersion = File.DispersionFactor / 100d;
            // Each pass walks the whole tree again and may add up to len rooms; the boss flag is
            // false here.
            ExpandLine(rootRoom, 0, len, dispersion, false);
            ExpandLine(rootRoom, 0, len, dispersion, false);
            ExpandLine(rootRoom, 0, len, dispersion, false);

            Rasterize();
            return CompileBuffers();
        }

        /// <summary>
        /// Stamps rooms first and then connectors into the grids, so hall cells overwrite room
        /// cells where they overlap; a mask, if one is chosen, restyles tiles inside it.
        /// </summary>
        private void Rasterize() {
            // With no _pointChecker factory, or a fill style other than Asuras or Lava, no mask is
            // used.
            var pointChecker = _pointChecker == null ? null : File.TileFillStyle switch
            {
                TileFillStyle.Asuras => _pointChecker("AsuraMask.png"),
                TileFillStyle.Lava => _pointChecker("LavaMask.png"),
                _ => null
            };

            for (var i = 0; i < _rooms.Count; i++) {
                var info = _rooms[i];
                var roomFile = info.RoomFile;

                // Enemy cells are kept in template-local coordinates and offset by the room
                // position when written.
                var enemyPoints = new List<IntPoint>();
                for (var y = 0; y < info.Height; y++)
                for (var x = 0; x < info.Width; x++) {
                    var tx = info.X + x;
                    var ty = info.Y + y;

                    // Processing tile data
                    var tile = roomFile.Tiles[x, y];
                    // A zero template tile leaves the grid cell as it was, so empty template cells
                    // don't erase earlier content.
                    if (tile != 0)
                        _tiles[tx, ty] = tile;

                    // Processing object data
                    var objs = roomFile.ObjectMap[x, y];
                    // Objects are copied into a new list so that enemies added later don't change
                    // the template's list; a tile cell without objects clears any objects already
                    // there.
                    if (objs?.Count > 0)
                        _objects[tx, ty] = new List<short>(objs);
                    else if (tile != 0)
                        _objects[tx, ty] = null;

                    // Processing region data
                    var region = roomFile.RegionMap[x, y];
                    if (region == RegionType.Enemy)
                        enemyPoints.Add(new IntPoint(x, y));
                    // Hall marker regions are only used to place connectors and are not written;
                    // an empty region on a tile cell becomes Unknown, and on an empty cell it
                    // leaves the earlier region.
                    switch (region) {
                        case RegionType.HallTop:
                        case RegionType.HallLeft:
                        case RegionType.HallRight:
                        case RegionType.HallBot:
                            break;
                        default: {
                            if (region != RegionType.Empty)
                                _regions[tx, ty] = region;
                            else if (tile != 0)
                                _regions[tx, ty] = RegionType.Unknown;
                            break;
                        }
                    }
                    
                    // Filling mask in with tiles
                    if (pointChecker != null && _tiles[tx, ty] != 0 && pointChecker.HasValue((double) tx / Dungeon_Width, (double) ty / Dungeon_Height)) {
                        switch (File.TileFillStyle) {
                            case TileFillStyle.Asuras:
                                // Checkerboard by parity: cells whose x and y parities match get
                                // 1045, the rest get 1046, so (2,4) gets 1045 and (3,4) gets 1046.
                                bool isOddX = tx % 2 == 1;
                                bool isOddY = ty % 2 == 1;

                                if ((isOddY && isOddX) || (!isOddY && !isOddX))
                                    _tiles[tx, ty] = 1045;
                                else
                                    _tiles[tx, ty] = 1046;
                                break;
                            case TileFillStyle.Lava:
                                // The tile is 1064 when dRandom.Next(4) returns 0, and 1063
                                // otherwise.
                                _tiles[tx, ty] = (short) (dRandom.Next(4) == 0 ? 1064 : 1063);
                                break;
                        }
                    }
                }

                // Processing room enemy data
                while (enemyPoints.Count > 0) {
                    var index = dRandom.Next(enemyPoints.Count);
                    var point = enemyPoints[index];
                    enemyPoints.RemoveAt(index);

                    // With no groups the loop just drains the points.
                    if (info.RoomFile.EnemyGroups.Count <= 0)
                        continue;

                    if (info.EnemyGroup < 0)
                        info.EnemyGroup = dRandom.Next(info.RoomFile.EnemyGroups.Count);
                    var grp = info.RoomFile.EnemyGroups[info.EnemyGroup];
                    if (info.EnemyCount >= grp.Types.Count)
                        continue;

                    if (_objects[info.X + point.X, info.Y + point.Y] == null)
                        _objects[info.X + point.X, info.Y + point.Y] = new List<short>();
                    _objects[info.X + point.X, info.Y + point.Y].Add(grp.Types[info.EnemyCount++]);
                }
            }

            // Hall templates are tiled through GetFilePoint, so a hall longer than its template
            // repeats the template.
            for (var i = 0; i < _connections.Count; i++) {
                var info = _connections[i];
                var roomFile = info.RoomFile;

                for (var y = 0; y < info.Height; y++)
                for (var x = 0; x < info.Width; x++) {
                    // Resolving connection size
                    var filePoint = info.GetFilePoint(new IntPoint(x, y));

                    var tx = info.X + x;
                    var ty = info.Y + y;
                    // The tile is read before it is overwritten, so hall objects are added only on
                    // cells that had no tile, that is, outside rooms.
                    var curTile = _tiles[tx, ty]; // processing tile data

                    var tile = roomFile.Tiles[filePoint.X, filePoint.Y];
                    if (tile != 0)
                        _tiles[tx, ty] = tile;

                    // Processing object data
                    var objs = roomFile.ObjectMap[filePoint.X, filePoint.Y];
                    if (objs?.Count > 0 && curTile == 0)
                        foreach (var obj in objs) {
                            if (_objects[tx, ty] == null)
                                _objects[tx, ty] = new List<short>();
                            _objects[tx, ty].Add(obj);
                        }
                    else if (tile != 0)
                        _objects[tx, ty] = null;

                    // Processing region data
                    var region = roomFile.RegionMap[filePoint.X, filePoint.Y];
                    switch (region) {
                        case RegionType.HallTop:
                        case RegionType.HallLeft:
                        case RegionType.HallRight:
                        case RegionType.HallBot:
                            break;
                        default: {
                            if (region != RegionType.Empty)
                                _regions[tx, ty] = region;
                            else if (tile != 0)
                                _regions[tx, ty] = RegionType.Unknown;
                            break;
                        }
                    }
                    
                    // Only the Asuras checkerboard is applied to hall cells here.
                    if (pointChecker != null && _tiles[tx, ty] != 0 && pointChecker.HasValue((double) tx / Dungeon_Width, (double) ty / Dungeon_Height)) {
                        if (File.TileFillStyle == TileFillStyle.Asuras) {
                            bool isOddX = tx % 2 == 1;
                            bool isOddY = ty % 2 == 1;

                            if ((isOddY && isOddX) || (!isOddY && !isOddX))
                                _tiles[tx, ty] = 1045;
                            else
                                _tiles[tx, ty] = 1046;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives every placed room a new random order for trying directions.
        /// </summary>
        private void RemakeRands() {
            foreach (var room in _rooms)
                room.Rand = Rand4();
        }

        /// <summary>
        /// first marks the starting room, which has no parent link (HasFrom false).
        /// </summary>
        private Room CreateRoom(RoomInfo info, bool first) => new(info, Rand4(), first);

        /// <summary>
        /// Picks a random hall template for dir, and draws hallHeight from
        /// dRandom.Next(HallHeight_Min, HallHeight_Max + 1). For Up and Down the hall is the
        /// template's width wide and hallHeight tall; for Left and Right the two are swapped. The
        /// position is left at zero for PlaceConnection, and a direction with no hall template
        /// makes the dictionary lookup throw.
        /// </summary>
        private Connector CreateHall(Direction dir) {
            var infos = _directionToHall[dir];
            var info = infos[dRandom.Next(infos.Count)];
            var horizontal = dir == Direction.Up || dir == Direction.Down;
            var hallHeight = dRandom.Next(File.HallHeight_Min, File.HallHeight_Max + 1);
            return new Connector {
                RoomFile = info,
                X = 0,
                Y = 0,
                Width = horizontal ? info.Width : hallHeight,
                Height = horizontal ? hallHeight : info.Width,
                Direction = dir
            };
        }

        /// <summary>
        /// Boss rooms come from the boss templates with no direction check; other rooms come from
        /// templates with a connector on dir, and the method returns null when none exists.
        /// </summary>
        private Room CreateRoom(bool boss, Direction dir) {
            if (boss)
                return CreateRoom(File.PickRandomRoom(DgenFile.RoomType.Boss), false);
            if (!_directionToRoom.TryGetValue(dir, out var ls))
                return null;
            return CreateRoom(ls[dRandom.Next(ls.Count)], false);
        }

        /// <summary>
        /// Centers the room when File.Centered is set. Otherwise it puts the room in one of four
        /// corners with a 40-cell margin: for case 2 and a 30 by 20 room that is (954, 964). Case 5
        /// centers it horizontally against the far Y edge.
        /// </summary>
        private Room PlaceStartingRoom(Room start) {
            if (File.Centered) {
                start.X = Dungeon_Width / 2 - start.Width / 2;
                start.Y = Dungeon_Height / 2 - start.Height / 2;
                return start;
            }

            var dir = dRandom.Next(4);

            if (File.MapName == "AxisOfTrade")
                dir = 5;

            switch (dir) {
                case 0:
                    start.X = 40;
                    start.Y = 40;
                    break;
                case 1:
                    start.X = Dungeon_Width - 40 - start.Width;
                    start.Y = 40;
                    break;
                case 2:
                    start.X = Dungeon_Width - 40 - start.Width;
                    start.Y = Dungeon_Height - 40 - start.Height;
                    break;
                case 3:
                    start.X = 40;
                    start.Y = Dungeon_Height - 40 - start.Height;
                    break;
                case 5:
                    start.X = Dungeon_Width / 2 - start.Width / 2;
                    start.Y = Dungeon_Height - start.Height;
                    break;
            }

            return start;
        }

        /// <summary>
        /// Builds an order of 0 to 3 by repeatedly removing the element at a random index from the
        /// remaining list; rooms use the result as their direction try order.
        /// </summary>
        private int[] Rand4() {
            var remaining = new List<int> { 0, 1, 2, 3 };
            var order = new List<int>();
            while (remaining.Count > 0) {
                var index = dRandom.Next(remaining.Count);
                order.Add(remaining[index]);
                remaining.RemoveAt(index);
            }

            return order.ToArray();
        }

        /// <summary>
        /// Walks the placed tree depth-first in room.Rand order, never back along the link to the
        /// parent, and returns the number of rooms added. An open slot hands the room to
        /// ExpandRoom, which tries all of the room's open directions, not only this one; an
        /// occupied slot recurses into its child at depth length + 1. The remaining budget,
        /// maxRooms - added, is passed down and the loop stops once it is used up.
        /// </summary>
        private int ExpandLine(Room room, int length, int maxRooms, double dispersion, bool boss) {
            var added = 0;

            Connector excluded = null;
            if (room.HasFrom)
                excluded = room.Connections[(int) room.FromDirection];

            for (var i = 0; i < 4; i++) {
                var dir = room.Rand[i];
                var cons = room.Connections[dir];

                // excluded is set only for rooms with a parent, so the starting room checks all
                // four slots.
                if (cons == excluded && room.HasFrom) continue;

                if (cons == null) {
                    added += ExpandRoom(room, length, maxRooms - added, dispersion, boss);
                    if (added >= maxRooms)
                        break;
                    continue;
                }

                added += ExpandLine(cons.To, length + 1, maxRooms - added, dispersion, boss);
                if (added >= maxRooms)
                    break;
            }

            return added;
        }

        /// <summary>
        /// length becomes the new room's depth from the start room. Nothing is placed past
        /// DungeonLength, and at exactly DungeonLength only a boss room may be placed, one per
        /// call; with a DungeonLength of 8, a room at depth 7 gets a boss child.
        /// </summary>
        private int ExpandRoom(Room room, int length, int maxRooms, double dispersion, bool boss) {
            length++;
            if (length > File.DungeonLength)
                return 0;

            var bossLine = length == File.DungeonLength;
            if (bossLine && _bossCount == File.BossRoomCount)
                return 0;

            var placed = 0;
            var dirs = room.GetAvailableDirections();

            for (var j = 0; j < dirs.Count; j++) {
                // Connection stopped early at boss room || random dispersion check failed 
                if ((bossLine && placed > 0) || dRandom.NextDouble() > dispersion) break;

                var dir = dirs[j];
                var cons = room.GetConnectionPoints(dir);
                // Up to 20 tries per direction; each try draws a new hall template, hall length,
                // connector cell and room.
                var att = 20;

                while (att > 0) {
                    var hall = CreateHall(dir);
                    // The connector cell is room-local, so the hall is placed in local space and
                    // then shifted by the room position.
                    PlaceConnection(hall, cons[dRandom.Next(cons.Count)], dir);
                    hall.X += room.X;
                    hall.Y += room.Y;

                    // The source room is skipped because the hall starts on its edge.
                    if (HitTestHall(hall, room)) {
                        att--;
                        continue;
                    }

                    var opp = OppositeDirection(dir);
                    var newRoom = CreateRoom(bossLine, opp);
                    // No room template fits this side, so the direction is dropped.
                    if (newRoom == null)
                        break;
                    PlaceRoom(newRoom, hall.GetEndPoint(), dir);

                    // A failed room test discards the hall as well; it is never added even though
                    // HitTestHall stored its Rect.
                    if (HitTestRoom(newRoom)) {
                        att--;
                        continue;
                    }

                    hall.From = room;
                    hall.To = newRoom;

                    // Both rooms reference the hall at the same direction index. FromDirection
                    // lets ExpandLine avoid walking back to the parent.
                    room.Connections[(int) dir] = hall;
                    newRoom.Connections[(int) opp] = hall;
                    newRoom.FromDirection = opp;

                    _rooms.Add(newRoom);
                    _connections.Add(hall);
                    if (bossLine)
                        _bossCount++;
                    placed++;
                    if (placed >= maxRooms)
                        return placed;
                    // At most one room is added per direction.
                    break;
                }
            }

            return placed;
        }

        /// <summary>
        /// Chooses a connector cell on the side facing the hall and sets the origin so that cell
        /// lands on the hall's end point; an end point of (100,50) with connector (3,0) puts the
        /// room at (97,50).
        /// </summary>
        private void PlaceRoom(Room room, IntPoint point, Direction dir) {
            var opp = OppositeDirection(dir);
            var cons = room.GetConnectionPoints(opp);
            var connection = cons[dRandom.Next(cons.Count)];
            var origin = point - connection;
            room.X = origin.X;
            room.Y = origin.Y;
        }

        /// <summary>
        /// For Up and Right the hall's origin is the connection cell; for Down and Left the hall
        /// extends back so its last cell is the connection cell. Down with connection Y 20 and
        /// height 5 gives Y 16, covering rows 16 to 20. GetEndPoint then returns the cell at the
        /// other end.
        /// </summary>
        private void PlaceConnection(Connector con, IntPoint connection, Direction dir) {
            switch (dir) {
                case Direction.Up:
                    con.X = connection.X;
                    con.Y = connection.Y;
                    break;
                case Direction.Down:
                    con.X = connection.X;
                    con.Y = connection.Y - con.Height + 1;
                    break;
                case Direction.Left:
                    con.X = connection.X - con.Width + 1;
                    con.Y = connection.Y;
                    break;
                case Direction.Right:
                    con.X = connection.X;
                    con.Y = connection.Y;
                    break;
            }
        }

        /// <summary>
        /// Rejects halls that reach outside the grid (the far edge must stay below the grid size),
        /// that come within a circular room's radius of its center, or that intersect a rectangular
        /// room's Rect or any placed connector's Rect. The Rect is stored only on success, so every
        /// connector added later has one.
        /// </summary>
        private bool HitTestHall(Connector con, Room skip) {
            var hallRect = new DunRectangle(con.X, con.Y, con.Width, con.Height);
            if (hallRect.X < 0 || hallRect.Y < 0 || hallRect.X + hallRect.Width >= Dungeon_Width || hallRect.Y + hallRect.Height >= Dungeon_Height)
                return true;

            for (var i = 0; i < _rooms.Count; i++) {
                var room = _rooms[i];
                if (room == skip)
                    continue;

                if (room.RoomFile.Shape == RoomShape.Circle) {
                    // The radius is half the larger side: a 10 by 6 room gets 5. The closest point
                    // of the hall rectangle to the center is found by clamping.
                    var radius = Math.Max(room.Width / 2f, room.Height / 2f);
                    var pos = new GamePoint(room.X + room.Width / 2f, room.Y + room.Height / 2f);
                    var res = new GamePoint(Clamp(pos.X, hallRect.X, hallRect.X + hallRect.Width),
                        Clamp(pos.Y, hallRect.Y, hallRect.Y + hallRect.Height));

                    if (res.Distance(pos) > radius)
                        continue;
                    return true;
                }

                if (!hallRect.IntersectsWith(room.Rect))
                    continue;
                return true;
            }

            for (var i = 0; i < _connections.Count; i++) {
                var con2 = _connections[i];
                if (!hallRect.IntersectsWith(con2.Rect))
                    continue;
                return true;
            }

            con.Rect = hallRect;
            return false;
        }

        /// <summary>
        /// Runs the same bounds check as HitTestHall, then tests by shape. Circle against circle
        /// compares the center distance with the sum of radii, circle against rectangle uses the
        /// clamped closest point, and rectangle against rectangle uses the cached Rect. On success
        /// it caches Center and Radius, or Rect, for later tests to read.
        /// </summary>
        private bool HitTestRoom(Room room) {
            if (room.X < 0 || room.Y < 0 || room.X + room.Width >= Dungeon_Width ||
                room.Y + room.Height >= Dungeon_Height)
                return true;

            if (room.RoomFile.Shape == RoomShape.Circle) {
                var radius = Math.Max(room.Width / 2f, room.Height / 2f);
                var pos = new GamePoint(room.X + room.Width / 2f, room.Y + room.Height / 2f);

                for (var i = 0; i < _rooms.Count; i++) {
                    var room2 = _rooms[i];
                    if (room2.RoomFile.Shape == RoomShape.Circle) {
                        if (room2.Center.Distance(pos) > radius + room2.Radius)
                            continue;
                        return true;
                    }

                    var res = new GamePoint(Clamp(pos.X, room2.X, room2.X + room2.Width),
                        Clamp(pos.Y, room2.Y, room2.Y + room2.Height));

                    if (res.Distance(pos) > radius)
                        continue;
                    return true;
                }

                // Against connectors the circle uses their raw X, Y, Width and Height rather than
                // Rect.
                for (var i = 0; i < _connections.Count; i++) {
                    var conn = _connections[i];
                    var res = new GamePoint(Clamp(pos.X, conn.X, conn.X + conn.Width),
                        Clamp(pos.Y, conn.Y, conn.Y + conn.Height));

                    if (res.Distance(pos) > radius)
                        continue;
                    return true;
                }

                room.Center = pos;
                room.Radius = radius;
            }
            else {
                var roomRect = new DunRectangle(room.X, room.Y, room.Width, room.Height);
                for (var i = 0; i < _rooms.Count; i++) {
                    var room2 = _rooms[i];
                    if (room2.RoomFile.Shape == RoomShape.Circle) {
                        var radius = Math.Max(room2.Width / 2f, room2.Height / 2f);
                        var pos = new GamePoint(room2.X + room2.Width / 2f, room2.Y + room2.Height / 2f);
                        var res = new GamePoint(Clamp(pos.X, roomRect.X, roomRect.X + roomRect.Width),
                            Clamp(pos.Y, roomRect.Y, roomRect.Y + roomRect.Height));

                        if (res.Distance(pos) > radius)
                            continue;
                        return true;
                    }

                    if (!roomRect.IntersectsWith(room2.Rect))
                        continue;
                    return true;
                }

                for (var i = 0; i < _connections.Count; i++) {
                    var conn = _connections[i];
                    if (!roomRect.IntersectsWith(conn.Rect))
                        continue;
                    return true;
                }

                room.Rect = roomRect;
            }

            return false;
        }

        /// <summary>
        /// Limits value to [low, high]; the hit tests use it to find the closest point of a
        /// rectangle to a circle's center.
        /// </summary>
        private float Clamp(float value, float low, float high) {
            if (value < low)
                return low;
            if (value > high)
                return high;
            return value;
        }

        /// <summary>
        /// Maps value v to (v + 2) % 4, so 0 gives 2 and 3 gives 1.
        /// </summary>
        private Direction OppositeDirection(Direction dir) => (Direction) (((int) dir + 2) % 4);
    }

    /// <summary>
    /// One placed instance of a template: its grid position, its connector cells per side in
    /// template-local coordinates, and its four hall links.
    /// </summary>
    public class Room {
        public GamePoint Center;
        public List<IntPoint> BotConnectors = new();
        /// <summary>
        /// Indexed by (int)Direction; null means that side is still open.
        /// </summary>
        public Connector[] Connections = new Connector[4];
        public int EnemyCount;
        /// <summary>
        /// -1 means Rasterize has not chosen a group yet; EnemyCount is how many of the group's
        /// types have been placed.
        /// </summary>
        public int EnemyGroup = -1;
        public Direction FromDirection;
        public bool HasFrom;
        public int Height;
        public List<IntPoint> LeftConnectors = new();
        public float Radius;
        public List<IntPoint> RightConnectors = new();
        /// <summary>
        /// Order in which directions are tried, from Rand4; it is replaced on every RemakeRands.
        /// </summary>
        public int[] Rand;
        public DunRectangle Rect;
        public List<IntPoint> TopConnectors = new();
        public RoomInfo RoomFile;
        public int Width;
        public int X;
        public int Y;

        /// <summary>
        /// Collects the connector cells for each side by scanning the template's RegionMap; other
        /// region types are ignored.
        /// </summary>
        public Room(RoomInfo info, int[] rand, bool first) {
            HasFrom = !first;
            RoomFile = info;
            Rand = rand;
            X = 0;
            Y = 0;
            Width = info.Width;
            Height = info.Height;

            for (var y = 0; y < Height; y++)
            for (var x = 0; x < Width; x++) {
                switch (info.RegionMap[x, y]) {
                    case RegionType.HallBot:
                        BotConnectors.Add(new IntPoint(x, y));
                        break;
                    case RegionType.HallTop:
                        TopConnectors.Add(new IntPoint(x, y));
                        break;
                    case RegionType.HallLeft:
                        LeftConnectors.Add(new IntPoint(x, y));
                        break;
                    case RegionType.HallRight:
                        RightConnectors.Add(new IntPoint(x, y));
                        break;
                }
            }
        }

        public int GetLength() {
            var dir = Connections[(int) FromDirection];
            if (dir == null)
                return 0;
            return dir.From.GetLength() + 1;
        }

        /// <summary>
        /// A side can grow only when its slot is empty and the template has at least one connector
        /// cell there.
        /// </summary>
        public bool CanExpandFrom(Direction dir) {
            if (Connections[(int) dir] != null)
                return false;
            switch (dir) {
                case Direction.Up:
                    return TopConnectors.Count > 0;
                case Direction.Down:
                    return BotConnectors.Count > 0;
                case Direction.Left:
                    return LeftConnectors.Count > 0;
                case Direction.Right:
                    return RightConnectors.Count > 0;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Keeps the Rand order, so callers try the open directions in this room's random order.
        /// </summary>
        public List<Direction> GetAvailableDirections() {
            var cc = new List<Direction>();
            for (var j = 0; j < 4; j++)
                if (CanExpandFrom((Direction) Rand[j]))
                    cc.Add((Direction) Rand[j]);

            return cc;
        }

        /// <summary>
        /// Returns the room's own lists, not copies; the generator only reads them.
        /// </summary>
        public List<IntPoint> GetConnectionPoints(Direction dir) {
            switch (dir) {
                case Direction.Up:
                    return TopConnectors;
                case Direction.Down:
                    return BotConnectors;
                case Direction.Left:
                    return LeftConnectors;
                case Direction.Right:
                    return RightConnectors;
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// A hall placed between two rooms. RoomFile is its hall template, and X and Y are grid
    /// coordinates once ExpandRoom has shifted them.
    /// </summary>
    public class Connector {
        public Direction Direction;
        public Room From;
        public int Height;
        public DunRectangle Rect;
        public RoomInfo RoomFile;
        public Room To;
        public int Width;
        public int X;
        public int Y;

        /// <summary>
        /// Returns the cell at the opposite end from where PlaceConnection anchored the hall: Up
        /// with Y 10 and height 5 gives (X, 14).
        /// </summary>
        public IntPoint GetEndPoint() {
            switch (Direction) {
                case Direction.Up:
                    return new IntPoint(X, Y + Height - 1);
                case Direction.Down:
                    return new IntPoint(X, Y);
                case Direction.Left:
                    return new IntPoint(X, Y);
                case Direction.Right:
                    return new IntPoint(X + Width - 1, Y);
                default:
                    return new IntPoint(0);
            }
        }

        /// <summary>
        /// Maps a hall-local cell to a template cell with modulo so the template repeats along the
        /// hall; for Left and Right, x and y are swapped, so local (7,2) in a 4-wide, 3-tall
        /// template gives (2,1).
        /// </summary>
        public IntPoint GetFilePoint(IntPoint local) {
            //Linear directions
            if (Direction == Direction.Up || Direction == Direction.Down)
                return new IntPoint(local.X % RoomFile.Width, local.Y % RoomFile.Height);
            return new IntPoint(local.Y % RoomFile.Width, local.X % RoomFile.Height); // otherwise
        }

        /// <summary>
        /// Drops the room references so ClearBuffers leaves no links into the old room graph.
        /// </summary>
        public void Dispose() {
            From = null;
            To = null;
        }
    }
}
