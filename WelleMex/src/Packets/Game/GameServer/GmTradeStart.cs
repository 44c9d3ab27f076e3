/*
 * Opens a trade with the other side's name, exactly eight items and a flag saying whether the
 * other side is an NPC.
 */
using JalbeVia.Structures;
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmTradeStart : GmPacket
    {
        public string OtherName;
        public bool OtherIsNpc;
        public Item[] OtherItems;

        public override GmPacketType Type => GmPacketType.TradeStart;

        public override void Read(ByteReader r)
        {
            OtherName = r.ReadString8();
            OtherItems = new Item[8];
            // No item count is sent; both sides assume eight slots. The NPC flag comes after the
            // items on the wire, even though it is declared before them.
            for (int i = 0; i < OtherItems.Length; i++)
                OtherItems[i] = new Item(r);
            OtherIsNpc = r.ReadBool();
        }

        public override void Write(ByteWriter w)
        {
            w.WriteString8(OtherName);
            for (int i = 0; i < 8; i++)
                OtherItems[i].Write(w);
            w.Write(OtherIsNpc);
        }
    }
}
