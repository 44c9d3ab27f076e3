// Stand-in for the game server (stubs/Server), not the real one: one object on a map and the
// stats the clients see of it.
using System;
using System.Xml.Linq;
using JalbeVia.Data;
using JalbeVia.Geometry;
using JalbeVia.Structures;
using WelleMex.Packets;
using WelleMex.Packets.Stats;

namespace Server.Game
{
    /// <summary>
    /// A player, enemy, portal, bag or other object of a map. Its stats are WelleMex's own
    /// ObjectStats: a new viewer gets them all, others get the ones changed since the last tick.
    /// The stat's data type follows the value's own type (byte, short, int, long, string, Item,
    /// GamePoint, float), so a value must be given in the type the client casts it to.
    /// </summary>
    public class MapObject
    {
        public readonly int Id;
        public readonly GameObjectData Data;
        public readonly ObjectStats Stats = new ObjectStats();

        /// <summary>
        /// The player's connection for a player object, else null.
        /// </summary>
        public Session Session;

        /// <summary>
        /// The Object element of Maps.xml this object was placed from, else null; its extra
        /// attributes (e.g. a portal's "to") say what the object does.
        /// </summary>
        public XElement Definition;

        /// <summary>
        /// Free use of the file that made the object (an enemy's next shot time, a bag's lifetime...).
        /// </summary>
        public long Timer;

        public MapObject(int id, GameObjectData data)
        {
            Id = id;
            Data = data;
        }

        public short Type => Data.Type;

        public GamePoint Position
        {
            get => Get<GamePoint>(StatsType.Position);
            set => Set(StatsType.Position, value);
        }

        public void Set(StatsType type, object value)
        {
            Stats.UpdateStat(type, DataTypeOf(value), false, value, null);
        }

        public T Get<T>(StatsType type)
        {
            var stat = Stats.GetCurrentStat(type, out var exists);
            return exists ? (T)stat.Value : default;
        }

        public string Attribute(string name) => Definition?.Attribute(name)?.Value;

        private static DataType DataTypeOf(object value)
        {
            return value switch
            {
                byte => DataType.Byte,
                short => DataType.Short,
                int => DataType.Int,
                long => DataType.Long,
                string => DataType.String,
                Item => DataType.Item,
                GamePoint => DataType.Point,
                float => DataType.Float,
                _ => throw new ArgumentException($"No stat data type for {value?.GetType().Name ?? "null"}.")
            };
        }
    }
}
