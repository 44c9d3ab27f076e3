/*
 * Holds a position and a Time. Time uses the fixed-size int overload and ReadInt32, not a varint,
 * and the point comes first.
 */
#nullable disable
using JalbeVia.Tools;
using JalbeVia.Geometry;

namespace WelleMex.Packets.Game.Client
{
    public class GmMoveTowardInterrupted : GmPacket
    {
        public GamePoint Position;
        public int Time;

        public override GmPacketType Type => GmPacketType.MoveTowardInterrupted;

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
