/*
 * Holds one Success flag, written and read as a bool. Ack is overridden to return true.
 */
#nullable disable
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.Client
{
    public class GmStartReforgeAck : GmPacket
    {
        public bool Success;

        public override bool Ack => true;

        public override GmPacketType Type => GmPacketType.StartReforgeAck;

        public override void Write(ByteWriter w)
        {
            w.Write(Success);
        }

        public override void Read(ByteReader r)
        {
            Success = r.ReadBool();
        }
    }
}
