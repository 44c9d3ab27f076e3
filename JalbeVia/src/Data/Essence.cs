using JalbeVia.Tools;

namespace JalbeVia.Data
{
    /// <summary>
    /// An essence slot: which essence it holds and how much of it. None (type EssenceType.None,
    /// amount 0) is an empty slot. Sent as the type then the amount, both as shorts.
    /// </summary>
    public struct Essence
    {
        public static readonly Essence None = new Essence { EssenceType = EssenceType.None, Amount = 0 };

        public EssenceType EssenceType;
        public short Amount;

        public void Write(ByteWriter w)
        {
            w.Write((short)EssenceType);
            w.Write(Amount);
        }

        public void Read(ByteReader r)
        {
            EssenceType = (EssenceType)r.ReadInt16();
            Amount = r.ReadInt16();
        }
    }
}
