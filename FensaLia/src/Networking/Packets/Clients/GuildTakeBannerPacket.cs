/*
 * Client packet whose only payload is ObjId, written as an int under the GUILDTAKEBANNER type.
 */
using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    public class GuildTakeBannerPacket : Packet
    {
        public int ObjId;

        public override PacketType Type { get { return PacketType.GUILDTAKEBANNER; } }

        public override void Write(PacketWriter w)
        {
            w.Write(ObjId);
        }
    }
}
