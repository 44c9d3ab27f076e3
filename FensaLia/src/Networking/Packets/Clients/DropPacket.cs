/*
 * Client packet whose only payload is a single byte slot number.
 */
using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    public class DropPacket : Packet
    {
        public byte slot;

        public override PacketType Type { get { return PacketType.DROP; } }

        public override void Write(PacketWriter w)
        {
            w.Write(slot);
        }
    }
}
