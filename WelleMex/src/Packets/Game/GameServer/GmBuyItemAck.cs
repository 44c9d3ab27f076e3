/*
 * Reports the result of a purchase, where an empty or null Error means success and the bought item
 * type follows only in that case.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmBuyItemAck : GmPacket
    {
        public override GmPacketType Type { get { return GmPacketType.BuyItemAck; } }

        public short ItemType;
        public string Error;

        public bool Success { get { return string.IsNullOrEmpty(Error); } }

        public override void Write(ByteWriter w)
        {
            w.WriteString8(Error);
            // The reader finds out whether ItemType is present only by decoding Error first. For
            // example, an error text ends the body right after the string, with no Int16 after it.
            if (Success)
                w.Write(ItemType);
        }

        public override void Read(ByteReader r)
        {
            Error = r.ReadString8();
            if (Success)
                ItemType = r.ReadInt16();
        }
    }
}
