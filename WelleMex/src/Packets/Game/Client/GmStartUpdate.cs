/*
 * Has an empty body: only its StartUpdate type is sent, so Read and Write do nothing.
 */
#nullable disable
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.Client
{
    public class GmStartUpdate : GmPacket
    {
        public override GmPacketType Type => GmPacketType.StartUpdate;

        public override void Read(ByteReader r) { }

        public override void Write(ByteWriter w) { }
    }
}
