/*
 * Tracks an object's stat values and queues only real changes for sending. UpdateStat compares
 * each incoming value with the cached one using the stat's data type and drops repeats. It can
 * also treat a default value as "absent" while still sending the reset once. Callers drain the
 * pending changes with GetUpdated, read the full current set with GetStats, and look up the last
 * value of any stat with GetCurrentStat. Stat frames each value as a type byte, a data-type byte
 * and a payload whose encoding the data type selects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalbeVia.Geometry;
using JalbeVia.Structures;
using JalbeVia.Tools;
using WelleMex.Structures;
using Newtonsoft.Json;

namespace WelleMex.Packets.Stats
{
    public class ObjectStats
    {
        /// <summary>
        /// Holds the last value recorded for every stat, including stats later dropped from the
        /// cached set. Only GetCurrentStat reads it.
        /// </summary>
        private readonly Dictionary<StatsType, Stat> _allStats = new Dictionary<StatsType, Stat>();
        /// <summary>
        /// Cached values used for change detection and GetStats. A stat reset to its default is
        /// removed from here.
        /// </summary>
        private readonly Dictionary<StatsType, Stat> _currentstats = new Dictionary<StatsType, Stat>();
        /// <summary>
        /// Changes waiting to be sent. GetUpdated empties it, and Changed is true while it holds
        /// anything.
        /// </summary>
        private readonly Dictionary<StatsType, Stat> _updatedStats = new Dictionary<StatsType, Stat>();
        public bool PositionChanged = false;
        public bool SizeChanged = false;

        public bool Changed { get { return _updatedStats.Count > 0; } }
        
        /// <summary>
        /// Example with onlyUpdate true and default 0. A first value of 0 is skipped, 5 is queued
        /// and cached, a second 5 returns early, and 0 is queued but uncached. Another 0 after that
        /// is skipped again. With onlyUpdate false, every differing value is queued and cached.
        /// </summary>
        public void UpdateStat(StatsType type, DataType dataType, bool onlyUpdate, object value, object defaultValue)
        {
            if (_currentstats.ContainsKey(type))
            {
                Stat stat = _currentstats[type];
                // The typed comparison unboxes both values, so a value whose boxed type does not
                // match dataType, such as an int for DataType.Byte, throws InvalidCastException.
                if (Equals(dataType, stat.Value, value))
                    return;
                // The reset to the default is still queued so the receiver learns of it, but the
                // stat leaves the cached set and GetStats stops returning it.
                if (onlyUpdate && Equals(dataType, value, defaultValue))
                {
                    Updated(new Stat(type, dataType, value), false);
                    _currentstats.Remove(type);
                    return;
                }
                Updated(new Stat(type, dataType, value), true);
            }
            else
            {
                // With no cached entry, this check uses object.Equals, which for boxed values
                // requires both the type and the value to match.
                if (onlyUpdate && object.Equals(value, defaultValue))
                    return;
                Updated(new Stat(type, dataType, value), true);
            }
        }

        /// <summary>
        /// Drops the stat from the cached and pending sets but not from _allStats, so
        /// GetCurrentStat still returns its last value.
        /// </summary>
        public void RemoveStat(StatsType type)
        {
            _currentstats.Remove(type);
            _updatedStats.Remove(type);
        }

        /// <summary>
        /// Every recorded change is queued and remembered in _allStats. The cache flag decides
        /// whether it also counts as the current value. Position and Size changes additionally
        /// raise their flags until the next GetUpdated.
        /// </summary>
        private void Updated(Stat stat, bool cache)
        {
            _updatedStats[stat.Type] = stat;
            _allStats[stat.Type] = stat;
            if (stat.Type == StatsType.Position) PositionChanged = true;
            else if (stat.Type == StatsType.Size) SizeChanged = true;
            if (cache)
                _currentstats[stat.Type] = stat;
        }

        /// <summary>
        /// Compares two boxed values according to the data type, unboxing each to that type. Status
        /// effects and marks count as equal whenever their hash codes match. The default branch
        /// compares object references, so two separate boxes are never equal there.
        /// </summary>
        private bool Equals(DataType dataType, object a, object b)
        {
            switch (dataType)
            {
                case DataType.Byte:
                    return (byte) a == (byte) b;
                case DataType.Short:
                    return (short)a == (short)b;
                case DataType.Int:
                    return (int) a == (int) b;
                case DataType.Long:
                    return (long)a == (long)b;
                case DataType.String:
                    return (string)a == (string)b;
                case DataType.Point:
                    return (GamePoint)a == (GamePoint)b;
                case DataType.Item:
                    return (Item) a == (Item) b;
                case DataType.Color:
                    return (GameColor)a == (GameColor)b;
                case DataType.StatusEffect:
                    return ((StatusPacketData)a).GetHashCode() == ((StatusPacketData)b).GetHashCode();
                case DataType.Float:
                    return Utils.Equals((float)a, (float)b);
                case DataType.Marks:
                    return ((MarkedPacketData)a).GetHashCode() == ((MarkedPacketData)b).GetHashCode();
                default:
                    return a == b;
            }
        }

        /// <summary>
        /// Takes a snapshot of the pending changes and then clears them along with both change
        /// flags. A second call with no updates in between returns an empty array.
        /// </summary>
        public Stat[] GetUpdated()
        {
            Stat[] stats = _updatedStats.Values.ToArray();
            _updatedStats.Clear();
            PositionChanged = SizeChanged = false;
            return stats;
        }

        public Stat[] GetStats()
        {
            // Returns only the cached values, so stats reset to their default under onlyUpdate are
            // missing here.
            return _currentstats.Values.ToArray();
        }

        /// <summary>
        /// When the stat was never recorded, exists is false and the returned Stat is the default
        /// struct, with a null Value.
        /// </summary>
        public Stat GetCurrentStat(StatsType type, out bool exists)
        {
            if (!_allStats.ContainsKey(type))
            {
                exists = false;
                return new Stat();
            }
            exists = true;
            return _allStats[type];
        }
    }

    /// <summary>
    /// One typed stat value. DataType decides how Value is unboxed and encoded, so the two must
    /// always agree.
    /// </summary>
    public struct Stat
    {
        public StatsType Type { get; set; }
        public DataType DataType { get; set; }
        public object Value { get; set; }

        public Stat(StatsType type, DataType dataType, object value)
        {
            Type = type;
            DataType = dataType;
            // Value is assigned first because a struct constructor must assign every field before
            // it may call an instance method such as SetValue.
            Value = 0;
            SetValue(value);
        }

        public void SetValue(object value)
        {
            Value = value;
        }
        
        public void Write(ByteWriter w)
        {
            w.Write((byte)Type);
            // After the two header bytes, numeric payloads are fixed-width writes, not varints. A
            // DataType that matches no case writes only the header.
            w.Write((byte)DataType);

            switch (DataType)
            {
                case DataType.Byte:
                    w.Write((byte)Value);
                    break;
                case DataType.Short:
                    w.Write((short)Value);
                    break;
                case DataType.Int:
                    w.Write((int)Value);
                    break;
                case DataType.Long:
                    w.Write((long)Value);
                    break;
                case DataType.String:
                    w.WriteString8((string)Value);
                    break;
                case DataType.Point:
                    w.Write((GamePoint)Value);
                    break;
                case DataType.Item:
                    ((Item)Value).Write(w);
                    break;
                case DataType.Color:
                    ((GameColor)Value).Write(w);
                    break;
                case DataType.StatusEffect:
                    ((StatusPacketData) Value).Write(w);
                    break;
                case DataType.Float:
                    w.Write((float)Value);
                    break;
                case DataType.Marks:
                    ((MarkedPacketData)Value).Write(w);
                    break;
            }
        }

        public void Read(ByteReader r)
        {
            // Read mirrors Write. For a DataType that matches no case it reads only the header and
            // leaves Value unchanged.
            Type = (StatsType)r.ReadByte();
            DataType = (DataType)r.ReadByte();

            switch (DataType)
            {
                case DataType.Byte:
                    Value = r.ReadByte();
                    break;
                case DataType.Short:
                    Value = r.ReadInt16();
                    break;
                case DataType.Int:
                    Value = r.ReadInt32();
                    break;
                case DataType.Long:
                    Value = r.ReadInt64();
                    break;
                case DataType.String:
                    Value = r.ReadString8();
                    break;
                case DataType.Point:
                    Value = r.ReadPoint();
                    break;
                case DataType.Item:
                    Item item = new Item();
                    item.Read(r);
                    Value = item;
                    break;
                case DataType.Color:
                    GameColor color = new GameColor();
                    color.Read(r);
                    Value = color;
                    break;
                case DataType.StatusEffect:
                    StatusPacketData data = new StatusPacketData();
                    data.Read(r);
                    Value = data;
                    break;
                case DataType.Float:
                    Value = r.ReadFloat();
                    break;
                case DataType.Marks:
                    MarkedPacketData marks = new MarkedPacketData();
                    marks.Read(r);
                    Value = marks;
                    break;
            }
        }
    }
}
