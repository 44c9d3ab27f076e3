/*
 * Carries one 16-bit TitleType, written with the short overload and read back with ReadInt16
 * rather than as a varint.
 */
#nullable disable
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.Client
{
    public class GmSetTitle : GmPacket
    {
        public short TitleType;

        public override GmPacketType Type => GmPacketType.SetTitle;

        public override void Write(ByteWriter w)
        {
            w.Write(TitleType);
        }

        public override void Read(ByteReader r)
        {
            TitleType = r.ReadInt16();
        }
    }
}
