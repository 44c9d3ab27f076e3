/*
 * Acknowledges a swap with a single bool, Success. The class overrides Ack to true and has no
 * other payload.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmSwapAck : GmPacket
    {
        public bool Success;
        public override GmPacketType Type => GmPacketType.SwapAck;
        public override bool Ack => true;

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
