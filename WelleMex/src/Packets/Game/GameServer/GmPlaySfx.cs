/*
 * Names a sound effect as one string. WriteString16 sends it and ReadString16 reads it, so both
 * sides agree on the format.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmPlaySfx : GmPacket
    {
        public string Sfx;
        public override GmPacketType Type => GmPacketType.PlaySfx;

        public override void Read(ByteReader r)
        {
            Sfx = r.ReadString16();
        }

        public override void Write(ByteWriter w)
        {
            w.WriteString16(Sfx);
        }
    }
}
