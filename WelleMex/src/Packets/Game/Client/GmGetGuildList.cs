/*
 * A packet with no body: only its GetGuildList type is sent, so Read and Write do nothing.
 */
#nullable disable
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.Client
{
    public class GmGetGuildList : GmPacket
    {
        public override GmPacketType Type => GmPacketType.GetGuildList;

        public override void Read(ByteReader r) { }

        public override void Write(ByteWriter w) { }
    }
}
