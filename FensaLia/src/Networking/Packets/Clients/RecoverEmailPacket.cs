/*
 * Same layout as LinkEmailPacket: the email and then the key, each passed through
 * RSA.Instance.Encrypt, but sent under the RECOVEREMAIL type.
 */
using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    public class RecoverEmailPacket : Packet
    {
        public string Email;
        public string Key;

        public override PacketType Type { get { return PacketType.RECOVEREMAIL; } }

        public override void Write(PacketWriter w)
        {
            w.Write(RSA.Instance.Encrypt(Email));
            w.Write(RSA.Instance.Encrypt(Key));
        }
    }
}
