/*
 * Client request with no payload, identified only by its GETNEWS packet type.
 */
using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    public class GetNewsPacket : Packet
    {
        public override PacketType Type { get { return PacketType.GETNEWS; } }
    }
}
