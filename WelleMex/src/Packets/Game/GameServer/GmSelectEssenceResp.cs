/*
 * A response to an essence selection with no payload. Its packet type is the whole message.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmSelectEssenceResp : GmPacket
    {
        public override GmPacketType Type => GmPacketType.SelectEssenceResp;

        public override void Read(ByteReader r)
        {
        }

        public override void Write(ByteWriter w)
        {
        }
    }
}
