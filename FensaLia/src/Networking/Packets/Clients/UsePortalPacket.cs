/*
 * Client packet whose only payload is portalId, written as an int under the ENTERPORTAL type.
 */
using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    public class UsePortalPacket : Packet
    {
        public int portalId;

        public override PacketType Type { get { return PacketType.ENTERPORTAL; } }

        public override void Write(PacketWriter w)
        {
            w.Write(portalId);
        }
    }
}
