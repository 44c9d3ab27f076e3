/*
 * Holds progress on one stage: two counters written as varints, two flags, and a ClaimedCount map
 * stored as an Int16 entry count followed by Int32 key and Int16 value pairs.
 */
using System.Collections.Generic;
using JalbeVia.Tools;

namespace JalbeVia.Data.Attainments.SaveData
{
    public class AttainmentStageSaveData
    {
        public int Amount { get; set; }
        public int RepeatableAmount { get; set; }
        public bool Completed { get; set; }
        public bool Claimed { get; set; }
        public Dictionary<int, short> ClaimedCount { get; set;}

        /// <summary>
        /// ClaimedCount must be non-null here; FromAttainmentClass sets it to an empty dictionary
        /// for every new stage.
        /// </summary>
        public void Write(ByteWriter w)
        {
            w.WriteVarint(Amount);
            w.WriteVarint(RepeatableAmount);
            w.Write(Completed);
            w.Write(Claimed);
            w.Write((short)ClaimedCount.Count);

            foreach (var i in ClaimedCount)
            {
                w.Write(i.Key);
                w.Write(i.Value);
            }
        }

        public void Read(ByteReader r)
        {
            Amount = r.ReadVarint();
            RepeatableAmount = r.ReadVarint();
            Completed = r.ReadBool();
            Claimed = r.ReadBool();

            // Read always builds a new map, so an entry count of 0 yields an empty dictionary
            // rather than null.
            ClaimedCount = new Dictionary<int, short>();

            var count = r.ReadInt16();
            for (var i = 0; i < count; i++)
            {
                var key = r.ReadInt32();
                var value = r.ReadInt16();
                ClaimedCount[key] = value;
            }
        }
    }
}
