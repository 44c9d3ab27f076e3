/*
 * Round-trips game packets and raw reader and writer values through their wire form and checks
 * that each value reads back equal. RoundTrip serializes a packet with GetData and checks the
 * leading Int32 against the byte count that follows. It then hands only the later bytes to
 * GmPacket.Parse, whose result each packet test type-checks before comparing fields. The last test
 * drives ByteWriter and ByteReader directly over one buffer, so the values must be read in the
 * same order they were written.
 */
using System;
using System.IO;
using System.Linq;
using JalbeVia.Geometry;
using JalbeVia.Structures;
using JalbeVia.Tools;
using WelleMex.Packets;
using WelleMex.Packets.Game;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Game.GameServer;
using WelleMex.Packets.Stats;
using Xunit;

namespace Tests
{
    public class PacketTests
    {
        /// <summary>The packet's wire bytes, less the length prefix, parsed back.</summary>
        private static GmPacket RoundTrip(GmPacket packet)
        {
            byte[] data = packet.GetData();
            // The prefix counts only the body: a 30-byte result must start with 26.
            Assert.Equal(data.Length - 4, BitConverter.ToInt32(data, 0));
            return GmPacket.Parse(data.Skip(4).ToArray());
        }

        [Fact]
        public void ClientMovePacketReadsBackEqual()
        {
            var sent = new GmMove
            {
                Position = new GamePoint(12.5f, -3f),
                Time = 300000,
                History = new[] { new GamePoint(1, 2), new GamePoint(3, 4) }
            };

            // IsType fails the test unless Parse returned a GmMove, and hands it back typed for
            // the field checks.
            var read = Assert.IsType<GmMove>(RoundTrip(sent));

            Assert.Equal(sent.Position, read.Position);
            Assert.Equal(sent.Time, read.Time);
            // History is compared element by element, so both its order and its length must
            // survive.
            Assert.Equal(sent.History, read.History);
        }

        [Fact]
        public void ServerUpdateCarryingStatsReadsBackEqual()
        {
            // One stat of each data type used here, including a non-ASCII string, a negative int
            // and an Item, so that each value encoder is exercised.
            var stats = new[]
            {
                new Stat(StatsType.Name, DataType.String, "Ösel"),
                new Stat(StatsType.Position, DataType.Point, new GamePoint(5, 6)),
                new Stat(StatsType.Health, DataType.Int, -42),
                new Stat(StatsType.Inventory0, DataType.Item, new Item(593, 2, true))
            };
            var sent = new GmUpdate
            {
                UpdateId = 7,
                RemovedObjects = new[] { 1, -1 },
                Killed = new[] { 9 },
                ObjectStats = new[] { new ExportedStats(77, true, 0x0301, true, false, stats) },
                Dt = 33
            };

            var read = Assert.IsType<GmUpdate>(RoundTrip(sent));

            Assert.Equal(sent.UpdateId, read.UpdateId);
            Assert.Equal(sent.RemovedObjects, read.RemovedObjects);
            Assert.Equal(sent.Killed, read.Killed);
            Assert.Equal(sent.Dt, read.Dt);
            var obj = Assert.Single(read.ObjectStats);
            Assert.Equal(77, obj.ObjectId);
            Assert.Equal(0x0301, obj.Type);
            // Compared as ordered tuples, so the stats must come back in the order they were sent
            // as well as with equal values.
            Assert.Equal(stats.Select(s => (s.Type, s.DataType, s.Value)), obj.Stats.Select(s => (s.Type, s.DataType, s.Value)));
        }

        [Fact]
        public void TruncatedPacketThrows()
        {
            byte[] data = new GmMove { Position = new GamePoint(1, 1), History = new GamePoint[0] }.GetData();
            // Only the first five body bytes are kept, so Parse runs out of input and must throw
            // rather than return a partial packet.
            Assert.Throws<EndOfStreamException>(() => GmPacket.Parse(data.Skip(4).Take(5).ToArray()));
        }

        [Fact]
        public void StringsAndVarintsKeepTheirValues()
        {
            var ms = new MemoryStream();
            var w = new ByteWriter(ms);
            w.WriteString8("");
            // 300 is longer than 255, a count that one byte cannot hold.
            w.WriteString16(new string('x', 300));
            w.WriteString32("€uro");
            // int.MinValue is the most negative input; 127 and 128 sit on either side of the
            // one-byte limit of a 7-bit-group varint.
            w.WriteVarint(int.MinValue);
            w.WriteVarint(127);
            w.WriteVarint(128);
            var when = new DateTime(2026, 12, 13, 10, 0, 0, DateTimeKind.Utc);
            w.Write(when);
            // Flush before ms.ToArray, so that no written bytes are left in a buffer.
            w.Flush();

            // A fresh stream starts at position 0; reading ms itself would start at its end, after
            // the writes.
            var r = new ByteReader(new MemoryStream(ms.ToArray()));
            Assert.Equal("", r.ReadString8());
            Assert.Equal(new string('x', 300), r.ReadString16());
            Assert.Equal("€uro", r.ReadString32());
            Assert.Equal(int.MinValue, r.ReadVarint());
            Assert.Equal(127, r.ReadVarint());
            Assert.Equal(128, r.ReadVarint());
            Assert.Equal(when, r.ReadDateTime());
        }
    }
}
