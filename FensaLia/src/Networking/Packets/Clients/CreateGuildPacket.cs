/*
 * Client packet that sends the name for a new guild as its only payload.
 */
using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    public class CreateGuildPacket : Packet
    {
        public string name;

        public override PacketType Type { get { return PacketType.CREATEGUILD; } }

        public override void Write(PacketWriter w)
        {
            w.Write(name);
        }
    }
}
