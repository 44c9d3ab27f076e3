/*
 * Client packet with no payload, identified only by its STARTUPDATE type.
 */
using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    public class StartUpdatePacket : Packet
    {
        public override PacketType Type { get { return PacketType.STARTUPDATE; } }
    }
}
