/*
 * Packet with no body, so its meaning lies entirely in its type id.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmCloseReforge : GmPacket
    {
        public override GmPacketType Type { get { return GmPacketType.CloseReforge; } }
        
        public override void Write(ByteWriter w){}
        public override void Read(ByteReader r){}
    }
}
