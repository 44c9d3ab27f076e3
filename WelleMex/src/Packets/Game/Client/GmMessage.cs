/*
 * Carries a key with an optional value: Key, then a HasValue flag, then Value only when the flag
 * is set.
 */
#nullable disable
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.Client
{
    public class GmMessage : GmPacket
    {
        public string Key;
        public bool HasValue;
        public string Value;

        public override GmPacketType Type => GmPacketType.Message;

        public override void Write(ByteWriter w)
        {
            w.WriteString8(Key);
            w.Write(HasValue);
            // When HasValue is false no Value bytes are written, so Read leaves Value as it was,
            // null on a fresh instance.
            if (HasValue)
            {
                w.WriteString8(Value);
            }
        }

        public override void Read(ByteReader r)
        {
            Key = r.ReadString8();
            HasValue = r.ReadBool();
            if (HasValue)
            {
                Value = r.ReadString8();
            }
        }
    }
}
