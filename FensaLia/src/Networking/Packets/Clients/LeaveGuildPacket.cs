/*
 * Client request with no payload, identified only by its LEAVEGUILD packet type.
 */
using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    public class LeaveGuildPacket : Packet
    {
        public override PacketType Type { get { return PacketType.LEAVEGUILD; } }
    }
}
