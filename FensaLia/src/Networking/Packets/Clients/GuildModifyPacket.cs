/*
 * Client packet for a guild change: the action as one byte, then the name string, in that order.
 */
using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    public class GuildModifyPacket : Packet
    {
        public GuildModifyAction Action;
        public string Name;

        public override PacketType Type { get { return PacketType.GUILDMODIFY; } }

        public override void Write(PacketWriter w)
        {
            w.Write((byte)Action);
            w.Write(Name);
        }
    }
}
