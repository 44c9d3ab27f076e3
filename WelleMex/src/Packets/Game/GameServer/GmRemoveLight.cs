/*
 * Removes a light of type LightType from ObjectId. Unlike most packets here, both fields are fixed
 * width: an Int32, then an Int16, not varints.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmRemoveLight : GmPacket
    {
        public int ObjectId;
        public short LightType;

        public override GmPacketType Type => GmPacketType.RemoveLight;
        public override void Read(ByteReader r)
        {
            ObjectId = r.ReadInt32();
            LightType = r.ReadInt16();
        }

        public override void Write(ByteWriter w)
        {
            w.Write(ObjectId);
            w.Write(LightType);
        }
    }
}
