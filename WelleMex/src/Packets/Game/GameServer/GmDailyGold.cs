/*
 * Sends the next daily reset time, then the daily gold definition, then its save data. The two
 * objects each serialize themselves, and Read creates new instances in that same order, so both
 * must be set before Write.
 */
using System;
using JalbeVia.Structures;
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmDailyGold : GmPacket
    {
        public override GmPacketType Type { get { return GmPacketType.DailyGold; } }

        public DateTime NextDailyReset;
        public DailyGold DailyGold;
        public DailyGoldSaveData DailyGoldSaveData;

        public override void Write(ByteWriter w)
        {
            w.Write(NextDailyReset);
            DailyGold.Write(w);
            DailyGoldSaveData.Write(w);
        }

        public override void Read(ByteReader r)
        {
            NextDailyReset = r.ReadDateTime();
            DailyGold = new DailyGold();
            DailyGold.Read(r);
            DailyGoldSaveData = new DailyGoldSaveData();
            DailyGoldSaveData.Read(r);
        }
    }
}
