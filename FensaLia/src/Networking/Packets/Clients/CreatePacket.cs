/*
 * Client packet whose only payload is the short value held in type.
 */
using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    public class CreatePacket : Packet
    {
        public short type;

        public override PacketType Type { get { return PacketType.CREATE; } }

        public override void Write(PacketWriter w)
        {
            w.Write(type);
        }
    }
}
