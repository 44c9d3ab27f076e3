/*
 * Acknowledges an item use, carrying one Int16 Mana value and overriding Ack to true, with no
 * other payload.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmUseItemAck : GmPacket
    {
        public short Mana;
        public override GmPacketType Type => GmPacketType.UseItemAck;

        public override bool Ack => true;

        public override void Write(ByteWriter w)
        {
            w.Write(Mana);
        }

        public override void Read(ByteReader r)
        {
            Mana = r.ReadInt16();
        }
    }
}
