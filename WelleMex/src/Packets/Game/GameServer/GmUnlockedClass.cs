/*
 * Announces one unlocked class as a varint. The short is widened on write and narrowed back on
 * read.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmUnlockedClass : GmPacket
    {
        public short Class;
        public override GmPacketType Type => GmPacketType.UnlockedClass;

        public override void Read(ByteReader r)
        {
            Class = (short) r.ReadVarint();
        }

        public override void Write(ByteWriter w)
        {
            w.WriteVarint(Class);
        }
    }
}
