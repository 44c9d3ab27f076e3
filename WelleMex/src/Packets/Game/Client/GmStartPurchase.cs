/*
 * Has an empty body: only its StartPurchase packet type is sent, so Read and Write do nothing.
 */
#nullable disable
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.Client
{
    public class GmStartPurchase : GmPacket
    {
        public override GmPacketType Type => GmPacketType.StartPurchase;

        public override void Write(ByteWriter w) { }

        public override void Read(ByteReader r) { }
    }
}
