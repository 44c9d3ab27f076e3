/*
 * Client packet asking to buy; its only payload is the int id.
 */
using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    public class BuyPacket : Packet
    {
        public int id;

        public override PacketType Type { get { return PacketType.BUY; } }

        public override void Write(PacketWriter w)
        {
            w.Write(id);
        }
    }
}
