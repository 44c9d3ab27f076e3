/*
 * Holds a point and a time: the point is written first through the GamePoint overload, then Time
 * as a varint, and Read takes them in that order.
 */
#nullable disable
using JalbeVia.Tools;
using JalbeVia.Geometry;

namespace WelleMex.Packets.Game.Client
{
    public class GmManipulateTargetAck : GmPacket
    {
        public GamePoint Point;
        public int Time;

        public override GmPacketType Type => GmPacketType.ManipulateTargetAck;

        public override void Write(ByteWriter w)
        {
            w.Write(Point);
            w.WriteVarint(Time);
        }

        public override void Read(ByteReader r)
        {
            Point = r.ReadPoint();
            Time = r.ReadVarint();
        }
    }
}
