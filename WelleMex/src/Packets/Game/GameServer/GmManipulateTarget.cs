/*
 * Targets one object for manipulation by its varint id.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmManipulateTarget : GmPacket
    {
        public override GmPacketType Type { get { return GmPacketType.ManipulateTarget; } }

        public int ObjectId;
        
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
