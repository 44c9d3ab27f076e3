/*
 * Marks the end of a purchase with no payload. The packet type alone carries the meaning.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.Client
{
    public class GmEndPurchase : GmPacket
    {
        public override GmPacketType Type => GmPacketType.EndPurchase;
        public override void Write(ByteWriter w)
        {
        }

        public override void Read(ByteReader r)
        {
        }
    }
}
