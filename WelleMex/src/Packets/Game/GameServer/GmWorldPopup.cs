/*
 * Carries the name of a world popup as one String8, written and read the same way with no other
 * fields.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmWorldPopup : GmPacket
    {
        public string WorldPopupName;
        public override GmPacketType Type => GmPacketType.WorldPopup;

        public override void Read(ByteReader r)
        {
            WorldPopupName = r.ReadString8();
        }

        public override void Write(ByteWriter w)
        {
            w.WriteString8(WorldPopupName);
        }
    }
}
