/*
 * Client packet whose only payload is the auth string, sent under the REGISTER packet type.
 */
using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    public class RegisterPacket : Packet
    {
        public string auth;

        public override PacketType Type { get { return PacketType.REGISTER; } }

        public override void Write(PacketWriter w)
        {
            w.Write(auth);
        }
    }
}
