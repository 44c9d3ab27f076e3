/*
 * Empty-bodied packet whose Ack flag is true, so it carries only its type id.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmCheckPingAck : GmPacket
    {
        public override GmPacketType Type { get { return GmPacketType.CheckPingAck; } }
        public override bool Ack { get { return true; } }

        public override void Read(ByteReader r){}
        public override void Write(ByteWriter w){}
    }
}
