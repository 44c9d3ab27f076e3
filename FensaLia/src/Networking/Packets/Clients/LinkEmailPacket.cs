/*
 * Client packet that sends an email and a key, in that order, each passed through
 * RSA.Instance.Encrypt before writing.
 */
using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    public class LinkEmailPacket : Packet
    {
        public string Email;
        public string Key;

        public override PacketType Type { get { return PacketType.LINKEMAIL; } }

        public override void Write(PacketWriter w)
        {
            w.Write(RSA.Instance.Encrypt(Email));
            w.Write(RSA.Instance.Encrypt(Key));
        }
    }
}
