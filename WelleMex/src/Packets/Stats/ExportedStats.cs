/*
 * Describes one object's stat changes for a packet: Write sends the id, a new-object flag, the
 * type only for new objects, then a byte count and each Stat, and Read mirrors that layout field
 * for field.
 */
using System;
using JalbeVia.Tools;

namespace WelleMex.Packets.Stats
{
    public struct ExportedStats
    {
        public int ObjectId { get; set; }
        public bool NewObject { get; set; }
        public short Type { get; set; }
        public bool PositionUpdated { get; set; }
        public bool SizeUpdated { get; set; }
        public Stat[] Stats { get; set; }

        /// <summary>
        /// True when there is nothing to send: null or zero-length Stats with NewObject false gives
        /// true, while a new object with no stats gives false because its creation still has to go
        /// out.
        /// </summary>
        public bool Empty => (Stats == null || Stats.Length == 0) && !NewObject;

        public ExportedStats(int objectId, bool newObject, short type, bool positionUpdated, bool sizeUpdated, Stat[] stats)
        {
            ObjectId = objectId;
            NewObject = newObject;
            Type = type;
            PositionUpdated = positionUpdated;
            SizeUpdated = sizeUpdated;
            Stats = stats;
        }

        public void Write(ByteWriter w)
        {
            w.Write(ObjectId);
            w.Write(NewObject);

            // Read checks the same flag before taking the type, so the two methods stay aligned.
            if (NewObject)
                w.Write(Type);

            w.Write((byte)Stats.Length);
            foreach (Stat stat in Stats)
                stat.Write(w);
        }

        public void Read(ByteReader r)
        {
            ObjectId = r.ReadInt32();
            NewObject = r.ReadBool();

            if (NewObject)
                Type = r.ReadInt16();

            // The array is sized from a single count byte, so at most 255 stats can be described.
            Stats = new Stat[r.ReadByte()];

            for (int i = 0; i < Stats.Length; i++)
            {
                Stat stat = new Stat();
                stat.Read(r);
                Stats[i] = stat;
            }
        }
    }
}
