/*
 * Packet that can only be read: a name, then exactly eight int values, each wrapped in a new Item.
 * It defines no Write override.
 */
using FensaLia.Data;
using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    public class TradeStartPacket : Packet
    {
        public string name;
        public Item[] items;

        public override PacketType Type { get { return PacketType.TRADESTART; } }

        public override void Read(PacketReader r)
        {
            name = r.ReadUTF32();
            items = new Item[8];
            for (int i = 0; i < items.Length; i++)
                items[i] = new Item(r.ReadInt32());
        }
    }
}
