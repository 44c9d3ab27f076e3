/*
 * Wraps one chat text. WriteString8 sends it and ReadString8 reads it, so both sides use the same
 * length format.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.Client
{
    public class GmChat : GmPacket
    {
        public string Text;
        public override GmPacketType Type => GmPacketType.Chat;

        public override void Write(ByteWriter w)
        {
            w.WriteString8(Text);
        }

        public override void Read(ByteReader r)
        {
            Text = r.ReadString8();
        }
    }
}
