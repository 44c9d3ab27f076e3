/*
 * Has an empty body: only its Reforge packet type is sent, so Read and Write do nothing.
 */
#nullable disable
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.Client
{
    public class GmReforge : GmPacket
    {
        public override GmPacketType Type => GmPacketType.Reforge;

        public override void Write(ByteWriter w) { }

        public override void Read(ByteReader r) { }
    }
}
