/*
 * Returns the id of a newly created character as a fixed-width Int64 (eight bytes), not a varint.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmCreateResp : GmPacket
    {
        public override GmPacketType Type { get { return GmPacketType.CreateResp; } }
        public long CharacterId;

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
