/*
 * Client chat message whose text is capped before it is written.
 */
using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    public class ChatPacket : Packet
    {
        public string text;

        public override PacketType Type { get { return PacketType.CHAT; } }

        public override void Write(PacketWriter w)
        {
            // Text over 140 characters becomes its first 137 plus "...", exactly 140; the field
            // itself is changed too.
            if (text.Length > 140)
                text = text.Substring(0, 137) + "...";
            w.Write(text);
        }
    }
}
