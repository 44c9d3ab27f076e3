/*
 * Client packet with no payload, identified only by its PING packet type.
 */
using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    public class PingPacket : Packet
    {
        public override PacketType Type { get { return PacketType.PING; } }
    }
}
