/*
 * Moves to a game point, sent as one point value through the writer's point encoding.
 */
using JalbeVia.Geometry;
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmGoto : GmPacket
    {
        public override GmPacketType Type { get { return GmPacketType.Goto; } }

        public GamePoint Position;

        public override void Write(ByteWriter w)
        {
            w.Write(Position);
        }

        public override void Read(ByteReader r)
        {
            Position = r.ReadPoint();
        }
    }
}
