using System;
using System.Linq;
using JalbeVia.Tools;

namespace JalbeVia.Maps.Dungeon
{
    /// <summary>
    /// A dungeon generator file: the settings of a generated dungeon and its room templates.
    /// Halls lists the indexes into Rooms of the templates used as halls.
    /// </summary>
    public class DgenFile
    {
        public enum RoomType
        {
            Starting,
            Boss
        }

        public string MapName;
        /// <summary>
        /// Places the starting room in the middle of the map instead of a corner.
        /// </summary>
        public bool Centered;
        /// <summary>
        /// Number of halls from the starting room to a boss room.
        /// </summary>
        public int DungeonLength;
        public int BossRoomCount;
        /// <summary>
        /// Percentage (0 to 100) chance of branching into each further free side of a room.
        /// </summary>
        public int DispersionFactor;
        public int HallHeight_Min;
        public int HallHeight_Max;
        public TileFillStyle TileFillStyle;

        public RoomInfo[] Rooms = Array.Empty<RoomInfo>();
        public int[] Halls = Array.Empty<int>();

        /// <summary>
        /// Picks one of the starting or boss rooms, each with a chance of its Weight over the total
        /// weight of those rooms, drawing from dRandom. When every weight is 0 each has the same
        /// chance. Throws when the file has no room of that type.
        /// </summary>
        public RoomInfo PickRandomRoom(RoomType type)
        {
            var rooms = Rooms.Where(a => type == RoomType.Starting ? a.Starting : a.Boss).ToArray();
            if (rooms.Length == 0)
                throw new Exception($"No {type} room in dungeon file {MapName}.");

            var total = rooms.Sum(a => Math.Max(0, a.Weight));
            if (total <= 0)
                return rooms[dRandom.Next(rooms.Length)];

            var pick = dRandom.Next(total);
            foreach (var room in rooms)
            {
                pick -= Math.Max(0, room.Weight);
                if (pick < 0)
                    return room;
            }

            return rooms[rooms.Length - 1];
        }
    }
}
