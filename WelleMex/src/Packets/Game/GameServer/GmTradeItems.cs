/*
 * Sends a trade's items as a fixed block of eight entries with no count prefix.
 */
using JalbeVia.Structures;
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmTradeItems : GmPacket
    {
        public Item[] Items;

        public override GmPacketType Type => GmPacketType.TradeItems;

        public override void Read(ByteReader r)
        {
            Items = new Item[8];
            for (int i = 0; i < Items.Length; i++)
                Items[i] = new Item(r);
        }

        public override void Write(ByteWriter w)
        {
            // Read always builds exactly eight items, so Items must hold eight here for the
            // receiver to stay aligned.
            for (int i = 0; i < Items.Length; i++)
                Items[i].Write(w);
        }
    }
}
