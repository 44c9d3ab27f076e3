/*
 * Carries only CharacterId, written with the long overload of Write and read back as a 64-bit
 * integer rather than as a varint.
 */
#nullable disable
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.Client
{
    public class GmLoad : GmPacket
    {
        public long CharacterId;

        public override GmPacketType Type => GmPacketType.Load;

        public override void Write(ByteWriter w)
        {
            w.Write(CharacterId);
        }

        public override void Read(ByteReader r)
        {
            CharacterId = r.ReadInt64();
        }
    }
}
