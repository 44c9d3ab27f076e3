/*
 * Client request with no payload, identified only by its packet type.
 */
using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    public class CollectGoldPacket : Packet
    {
        public override PacketType Type { get { return PacketType.COLLECTGOLD; } }
    }
}
