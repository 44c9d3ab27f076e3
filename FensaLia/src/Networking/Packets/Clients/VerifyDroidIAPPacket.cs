/*
 * Client packet that sends the productId string and then the token string, in that order, under
 * the VERIFYDROIDIAP type.
 */
using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    public class VerifyDroidIAPPacket : Packet
    {
        public string productId;
        public string token;

        public override PacketType Type { get { return PacketType.VERIFYDROIDIAP; } }

        public override void Write(PacketWriter w)
        {
            w.Write(productId);
            w.Write(token);
        }
    }
}
