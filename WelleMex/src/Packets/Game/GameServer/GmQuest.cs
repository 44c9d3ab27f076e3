/*
 * Carries one ObjectId for a quest packet, sent and read as a single varint. Nothing else is in
 * the payload.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmQuest : GmPacket
    {
        public int ObjectId;
        public override GmPacketType Type => GmPacketType.Quest;

        public override void Write(ByteWriter w)
        {
            w.WriteVarint(ObjectId);
        }

        public override void Read(ByteReader r)
        {
            ObjectId = r.ReadVarint();
        }
    }
}
