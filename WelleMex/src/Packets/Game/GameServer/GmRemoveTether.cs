/*
 * Removes the tether identified by Key, a single String8 written and read the same way with no
 * other payload.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmRemoveTether : GmPacket
    {
        public string Key;
        public override GmPacketType Type => GmPacketType.RemoveTether;

        public override void Write(ByteWriter w)
        {
            w.WriteString8(Key);
        }

        public override void Read(ByteReader r)
        {
            Key = r.ReadString8();
        }
    }
}
