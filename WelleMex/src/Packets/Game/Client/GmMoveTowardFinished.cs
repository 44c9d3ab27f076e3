/*
 * Carries a position and a time. Unlike the varint times elsewhere, Time here is written with the
 * int overload and read back with ReadInt32.
 */
#nullable disable
using JalbeVia.Tools;
using JalbeVia.Geometry;

namespace WelleMex.Packets.Game.Client
{
    public class GmMoveTowardFinished : GmPacket
    {
        public GamePoint Position;
        public int Time;

        public override GmPacketType Type => GmPacketType.MoveTowardFinished;

        public override void Write(ByteWriter w)
        {
            w.Write(Position);
            w.Write(Time);
        }

        public override void Read(ByteReader r)
        {
            Position = r.ReadPoint();
            Time = r.ReadInt32();
        }
    }
}
