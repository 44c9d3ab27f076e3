/*
 * Cancels an action timer for one object, sending only its varint object id.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmCancelActionTimer : GmPacket
    {
        public override GmPacketType Type { get { return GmPacketType.CancelActionTimer; } }

        public int ObjectId;
        
        public override void Read(ByteReader r)
        {
            ObjectId = r.ReadVarint();
        }

        public override void Write(ByteWriter w)
        {
            w.WriteVarint(ObjectId);
        }
    }
}
