/*
 * Carries one world update. The payload is UpdateId, then varint-counted lists of removed object
 * ids, killed object ids and per-object ExportedStats, and finally Dt. Read must consume these
 * sections in exactly Write's order. Killed goes on the wire before ObjectStats, even though it is
 * declared after it.
 */
using System;
using System.Collections.Generic;
using JalbeVia.Tools;
using WelleMex.Packets.Stats;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmUpdate : GmPacket
    {
        public int UpdateId;
        public int[] RemovedObjects;
        public ExportedStats[] ObjectStats;
        public int[] Killed;
        public int Dt;
        
        public override GmPacketType Type => GmPacketType.Update;

        public override void Write(ByteWriter w)
        {
            w.WriteVarint(UpdateId);
            
            // Every array must be non-null before Write. An empty array still writes its zero
            // count, so the reader still finds that section.
            w.WriteVarint(RemovedObjects.Length);
            foreach (int removedObjectId in RemovedObjects)
                w.WriteVarint(removedObjectId);

            w.WriteVarint(Killed.Length);
            foreach (int killedObjectId in Killed)
                w.WriteVarint(killedObjectId);

            w.WriteVarint(ObjectStats.Length);
            foreach (ExportedStats objectStat in ObjectStats)
                objectStat.Write(w);

            w.WriteVarint(Dt);
        }

        public override void Read(ByteReader r)
        {
            UpdateId = r.ReadVarint();

            int removedCount = r.ReadVarint();
            // Each section rejects a negative count with OverflowException, so a corrupt length
            // fails the read instead of shifting every later section.
            if (removedCount < 0) throw new OverflowException();
            List<int> removedObjects = new List<int>();
            for (int i = 0; i < removedCount; i++)
                removedObjects.Add(r.ReadVarint());
            RemovedObjects = removedObjects.ToArray();

            int killedCount = r.ReadVarint();
            if (killedCount < 0) throw new OverflowException();
            List<int> killed = new List<int>();
            for (int i = 0; i < killedCount; i++)
                killed.Add(r.ReadVarint());
            Killed = killed.ToArray();

            int statsCount = r.ReadVarint();
            if (statsCount < 0) throw new OverflowException();
            List<ExportedStats> objectStats = new List<ExportedStats>();
            for (int i = 0; i < statsCount; i++)
            {
                ExportedStats stats = new ExportedStats();
                stats.Read(r);
                objectStats.Add(stats);
            }
            ObjectStats = objectStats.ToArray();
            
            // Dt is the last varint. Reading it only after all three lists keeps the stream
            // position aligned with what Write produced.
            Dt = r.ReadVarint();
        }
    }
}
