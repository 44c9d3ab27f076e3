/*
 * Guild invite packet that both reads and writes a single string, counter, so the same layout
 * works in either direction.
 */
using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    public class GuildInvitePacket : Packet
    {
        public string counter;

        public override PacketType Type { get { return PacketType.INVITEGUILD; } }

        public override void Read(PacketReader r)
        {
            counter = r.ReadUTF32();
        }

        public override void Write(PacketWriter w)
        {
            w.Write(counter);
        }
    }
}
