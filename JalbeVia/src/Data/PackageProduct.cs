using JalbeVia.Structures;
using JalbeVia.Tools;

namespace JalbeVia.Data
{
    /// <summary>
    /// A package sold for platinum: its items and the gold, character slots and vault chests it
    /// grants. ParseIndex is its position in the server's list, used to keep the shop order.
    /// </summary>
    public class PackageProduct
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Thumbnail { get; set; }
        public int Cost { get; set; }
        public int ParseIndex { get; set; }
        public Item[] Items { get; set; }
        public int Gold { get; set; }
        public byte CharacterUnlocks { get; set; }
        public byte VaultUnlocks { get; set; }

        /// <summary>
        /// Items must not be null; its count is written as one byte.
        /// </summary>
        public void Write(ByteWriter w)
        {
            w.Write(Id);
            w.WriteString8(Title);
            w.WriteString8(Thumbnail);
            w.Write(Cost);
            w.Write(ParseIndex);
            w.Write((byte)Items.Length);
            foreach (Item item in Items)
                item.Write(w);
            w.Write(Gold);
            w.Write(CharacterUnlocks);
            w.Write(VaultUnlocks);
        }

        public void Read(ByteReader r)
        {
            Id = r.ReadInt32();
            Title = r.ReadString8();
            Thumbnail = r.ReadString8();
            Cost = r.ReadInt32();
            ParseIndex = r.ReadInt32();
            Items = new Item[r.ReadByte()];
            for (int i = 0; i < Items.Length; i++)
                Items[i] = new Item(r);
            Gold = r.ReadInt32();
            CharacterUnlocks = r.ReadByte();
            VaultUnlocks = r.ReadByte();
        }
    }
}
