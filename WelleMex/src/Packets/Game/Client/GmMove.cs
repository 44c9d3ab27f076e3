/*
 * Carries the current position, a varint Time and a history of earlier points, with the history
 * prefixed by its count in one byte.
 */
#nullable disable
using JalbeVia.Tools;
using JalbeVia.Geometry;

namespace WelleMex.Packets.Game.Client
{
    public class GmMove : GmPacket
    {
        public GamePoint Position;
        public int Time;
        public GamePoint[] History;

        public override GmPacketType Type => GmPacketType.Move;

        public override void Write(ByteWriter w)
        {
            w.Write(Position);
            w.WriteVarint(Time);
            // History should hold at most 255 points, because the count is narrowed to one byte;
            // for example, 300 would be sent as 44.
            w.Write((byte)History.Length);
            for (int i = 0; i < History.Length; i++)
            {
                w.Write(History[i]);
            }
        }

        public override void Read(ByteReader r)
        {
            Position = r.ReadPoint();
            Time = r.ReadVarint();
            // Read sizes the array from that single byte, so it can hold 0 to 255 points.
            History = new GamePoint[r.ReadByte()];
            for (int i = 0; i < History.Length; i++)
            {
                History[i] = r.ReadPoint();
            }
        }
    }
}
