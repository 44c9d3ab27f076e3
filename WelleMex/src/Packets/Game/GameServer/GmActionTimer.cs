/*
 * Carries an object id, an action name and a float duration as one game-server packet. Read takes
 * the fields in exactly the order Write puts them: varint id, String8 name, then the float.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmActionTimer : GmPacket
    {
        public override GmPacketType Type { get { return GmPacketType.ActionTimer; } }

        public int ObjectId;
        public string ActionName;
        public float ActionDuration;

        public override void Read(ByteReader r)
        {
            // The body has no field tags, so any change to this order must be made in Read and
            // Write together.
            ObjectId = r.ReadVarint();
            ActionName = r.ReadString8();
            ActionDuration = r.ReadFloat();
        }

        public override void Write(ByteWriter w)
        {
            w.WriteVarint(ObjectId);
            w.WriteString8(ActionName);
            w.Write(ActionDuration);
        }
    }
}
