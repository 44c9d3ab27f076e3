/*
 * Client request with no payload, identified only by its GETDEATHS packet type.
 */
using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    public class GetDeathsPacket : Packet
    {
        public override PacketType Type { get { return PacketType.GETDEATHS; } }
    }
}
