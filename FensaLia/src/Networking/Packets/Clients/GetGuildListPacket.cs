/*
 * Client request for the guild list that carries no payload beyond its type.
 */
using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    public class GetGuildListPacket : Packet
    {
        public override PacketType Type { get { return PacketType.GETGUILDLIST; } }
    }
}
