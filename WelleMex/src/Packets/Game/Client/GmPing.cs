/*
 * Carries a DateTime rather than an integer time, written with the DateTime overload of Write and
 * read back with ReadDateTime.
 */
#nullable disable
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.Client
{
    public class GmPing : GmPacket
    {
        public System.DateTime Time;

        public override GmPacketType Type => GmPacketType.Ping;

        public override void Write(ByteWriter w)
        {
            w.Write(Time);
        }

        public override void Read(ByteReader r)
        {
            Time = r.ReadDateTime();
        }
    }
}
