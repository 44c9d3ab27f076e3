using JalbeVia.Data.Attainments.SaveData;
using JalbeVia.Tools;

namespace JalbeVia.Structures
{
    /// <summary>
    /// A player's progress on the three daily gold attainments (easy, medium, hard, in the order of
    /// DailyGold). All three must be set before writing; Read builds each fresh.
    /// </summary>
    public class DailyGoldSaveData
    {
        public AttainmentSaveData DailyData1 { get; set; }
        public AttainmentSaveData DailyData2 { get; set; }
        public AttainmentSaveData DailyData3 { get; set; }

        public void Write(ByteWriter w)
        {
            DailyData1.Write(w);
            DailyData2.Write(w);
            DailyData3.Write(w);
        }

        public void Read(ByteReader r)
        {
            DailyData1 = new AttainmentSaveData();
            DailyData1.Read(r);
            DailyData2 = new AttainmentSaveData();
            DailyData2.Read(r);
            DailyData3 = new AttainmentSaveData();
            DailyData3.Read(r);
        }
    }
}
