/*
 * Carries a single Time value, written and read as a varint, for the GotoResp packet type.
 */
#nullable disable
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.Client
{
    public class GmGotoResp : GmPacket
    {
        public int Time;

        public override GmPacketType Type => GmPacketType.GotoResp;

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
