/*
 * Request with no payload; Purchasing.Init sends it and then waits for PRODUCTINFO.
 */
using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    public class GetProductsPacket : Packet
    {
        public override PacketType Type { get { return PacketType.GETPRODUCTS; } }
    }
}
