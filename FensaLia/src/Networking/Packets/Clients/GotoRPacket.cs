/*
 * Client packet with no payload, identified only by its GOTOR packet type.
 */
using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    public class GotoRPacket : Packet
    {
        public override PacketType Type { get { return PacketType.GOTOR; } }
    }
}
