/*
 * An empty packet that overrides Ack to true and has no fields to read or write.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.Client
{
    public class GmCloseReforgeAck : GmPacket
    {
        public override bool Ack => true;
        public override GmPacketType Type => GmPacketType.CloseReforgeAck;
        public override void Write(ByteWriter w)
        {
        }

        public override void Read(ByteReader r)
        {
        }
    }
}
