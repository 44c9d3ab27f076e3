/*
 * Client packet carrying a requested new name as its single string payload.
 */
using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    public class ChangeNamePacket : Packet
    {
        public string name;

        public override PacketType Type { get { return PacketType.CHANGENAME; } }

        public override void Write(PacketWriter w)
        {
            w.Write(name);
        }
    }
}
