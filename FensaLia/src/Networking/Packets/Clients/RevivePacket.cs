/*
 * Client packet that sends a long id followed by a bool discount flag, in that order, under the
 * REVIVE type.
 */
using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    public class RevivePacket : Packet
    {
        public long id;
        public bool discount;

        public override PacketType Type { get { return PacketType.REVIVE; } }

        public override void Write(PacketWriter w)
        {
            w.Write(id);
            w.Write(discount);
        }
    }
}
