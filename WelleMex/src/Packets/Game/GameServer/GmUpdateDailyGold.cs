/*
 * Carries one DailyGoldSaveData, whose own Write and Read define the payload. Read replaces any
 * previous instance with a new one filled from the stream.
 */
using JalbeVia.Structures;
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmUpdateDailyGold : GmPacket
    {
        public DailyGoldSaveData DailyGold;
        public override GmPacketType Type => GmPacketType.UpdateDailyGold;

        public override void Write(ByteWriter w)
        {
            DailyGold.Write(w);
        }

        public override void Read(ByteReader r)
        {
            DailyGold = new DailyGoldSaveData();
            DailyGold.Read(r);
        }
    }
}
