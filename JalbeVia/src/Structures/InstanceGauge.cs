using JalbeVia.Tools;

namespace JalbeVia.Structures
{
    /// <summary>
    /// One gauge of an instance, shown as a row of Max pips of which Count are full. Key
    /// identifies the gauge, Name is its title and Sort orders the rows.
    /// </summary>
    public struct InstanceGauge
    {
        public string Key;
        public string Name;
        public byte Max;
        public byte Count;
        public int Sort;

        public void Write(ByteWriter w)
        {
            w.WriteString8(Key);
            w.WriteString8(Name);
            w.Write(Max);
            w.Write(Count);
            w.Write(Sort);
        }

        public void Read(ByteReader r)
        {
            Key = r.ReadString8();
            Name = r.ReadString8();
            Max = r.ReadByte();
            Count = r.ReadByte();
            Sort = r.ReadInt32();
        }
    }
}
