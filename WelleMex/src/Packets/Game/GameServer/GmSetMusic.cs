/*
 * Names the music as one string. WriteString16 encodes it and ReadString16 decodes it on the other
 * side.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmSetMusic : GmPacket
    {
        public string Music;
        public override GmPacketType Type => GmPacketType.SetMusic;

        public override void Read(ByteReader r)
        {
            Music = r.ReadString16();
        }

        public override void Write(ByteWriter w)
        {
            w.WriteString16(Music);
        }
    }
}
