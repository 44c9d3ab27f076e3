/*
 * Client request with no payload, identified only by its GETSERVERS packet type.
 */
using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    public class GetServersPacket : Packet
    {
        public override PacketType Type { get { return PacketType.GETSERVERS; } }
    }
}
