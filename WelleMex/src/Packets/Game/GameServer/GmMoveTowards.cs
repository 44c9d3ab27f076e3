/*
 * Tells an object to move toward a game point at a given speed, writing the point and then the
 * float.
 */
using JalbeVia.Geometry;
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmMoveTowards : GmPacket
    {
        public override GmPacketType Type { get { return GmPacketType.MoveTowards; } }

            public GamePoint Position;
            public float Speed;

        public override void Write(ByteWriter w)
        {
            w.Write(Position);
            w.Write(Speed);
        }

        public override void Read(ByteReader r)
        {
            Position = r.ReadPoint();
            Speed = r.ReadFloat();
        }


    }
}
