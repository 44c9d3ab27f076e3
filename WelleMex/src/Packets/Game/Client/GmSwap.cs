/*
 * Holds two owner and slot pairs. Each owner is a varint followed by its slot as one byte, with
 * pair A before pair B in both Write and Read.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.Client
{
    public class GmSwap : GmPacket
    {
        public int OwnerA;
        public byte SlotA;
        public int OwnerB;
        public byte SlotB;

        public override GmPacketType Type => GmPacketType.Swap;

        public override void Write(ByteWriter w)
        {
            w.WriteVarint(OwnerA);
            w.Write(SlotA);
            w.WriteVarint(OwnerB);
            w.Write(SlotB);
        }

        public override void Read(ByteReader r)
        {
            OwnerA = r.ReadVarint();
            SlotA = r.ReadByte();
            OwnerB = r.ReadVarint();
            SlotB = r.ReadByte();
        }
    }
}
