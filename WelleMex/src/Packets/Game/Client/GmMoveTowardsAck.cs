/*
 * Reports CurrentPosition and Time. Time goes through the int overload and ReadInt32, so it must
 * not become a varint on only one side.
 */
#nullable disable
using JalbeVia.Tools;
using JalbeVia.Geometry;

namespace WelleMex.Packets.Game.Client
{
    public class GmMoveTowardsAck : GmPacket
    {
        public GamePoint CurrentPosition;
        public int Time;

        public override GmPacketType Type => GmPacketType.MoveTowardsAck;

        public override void Write(ByteWriter w)
        {
            w.Write(CurrentPosition);
            w.Write(Time);
        }

        public override void Read(ByteReader r)
        {
            CurrentPosition = r.ReadPoint();
            Time = r.ReadInt32();
        }
    }
}
