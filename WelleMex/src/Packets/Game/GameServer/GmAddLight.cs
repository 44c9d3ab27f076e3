/*
 * Sends an object id and a light type as a game-server packet. Unlike the varint ids in most
 * sibling packets, the id here is a fixed-width Int32 and is followed by an Int16.
 */
using JalbeVia.Tools;
using Newtonsoft.Json;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmAddLight : GmPacket
    {
        public override GmPacketType Type { get { return GmPacketType.AddLight; } }

        public int ObjectId;
        public short LightType;
        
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
