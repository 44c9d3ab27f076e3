/*
 * Client packet that sends a guild message as one string; unlike ChatPacket, it applies no length
 * cap.
 */
using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    public class GuildMessagePacket : Packet
    {
        public string Message;

        public override PacketType Type { get { return PacketType.GUILDMESSAGE; } }

        public override void Write(PacketWriter w)
        {
            w.Write(Message);
        }
    }
}
