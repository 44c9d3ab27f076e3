/*
 * Describes a store product by id, cost, amount, extra amount and a currency byte. It can be built
 * from values or read from a ByteReader, and the reader constructor takes the fields in the order
 * Write emits them.
 */
using JalbeVia.Tools;

namespace WelleMex.Structures {
    public struct PurchaseProduct {
        public string Id;
        public int Cost;
        public int Amount;
        public int Extra;
        public byte Currency;

        public PurchaseProduct(string id, int cost, int amount, int extra, byte currency) {
            Id = id;
            Cost = cost;
            Amount = amount;
            Extra = extra;
            Currency = currency;
        }

        public PurchaseProduct(ByteReader r) {
            Id = r.ReadString8();
            Cost = r.ReadInt32();
            Amount = r.ReadInt32();
            Extra = r.ReadInt32();
            Currency = r.ReadByte();
        }

        public void Write(ByteWriter w) {
            w.WriteString8(Id);
            w.Write(Cost);
            w.Write(Amount);
            w.Write(Extra);
            w.Write(Currency);
        }
    }
}
