/*
 * Carries only a Time value, encoded as a varint in both Write and Read.
 */
#nullable disable
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.Client
{
    public class GmPong : GmPacket
    {
        public int Time;

        public override GmPacketType Type => GmPacketType.Pong;

        public override void Write(ByteWriter w)
        {
            w.WriteVarint(Time);
        }

        public override void Read(ByteReader r)
        {
            Time = r.ReadVarint();
        }
    }
}
