/*
 * A ping check with no payload. Only its packet type identifies it, so Read and Write do nothing.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.Client
{
    public class GmCheckPing : GmPacket
    {
        public override GmPacketType Type => GmPacketType.CheckPing;

        public override void Read(ByteReader r)
        {
        }

        public override void Write(ByteWriter w)
        {
        }
    }
}
