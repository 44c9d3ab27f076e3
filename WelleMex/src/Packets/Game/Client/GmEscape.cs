/*
 * An escape request with no payload, so Read and Write consume and produce nothing.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.Client
{
    public class GmEscape : GmPacket
    {
        public override GmPacketType Type => GmPacketType.Escape;

        public override void Write(ByteWriter w)
        {
        }

        public override void Read(ByteReader r)
        {
        }
    }
}
