/*
 * Starts a reforge on ObjId, sent as a fixed Int32 rather than a varint and read back with
 * ReadInt32.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmStartReforge : GmPacket
    {
        public int ObjId;
        
        public override GmPacketType Type => GmPacketType.StartReforge;
        
        public override void Write(ByteWriter w)
        {
            w.Write(ObjId);
        }

        public override void Read(ByteReader r)
        {
            ObjId = r.ReadInt32();
        }
    }
}
