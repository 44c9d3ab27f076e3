/*
 * Checks that attainment save data survives a write and read cycle. A nested record is filled in
 * and written through ByteWriter into a memory stream. It is then read back with ByteReader into a
 * fresh object, and the top-level flags, the class entry and the stage entries, including their
 * claim-count dictionaries, are compared.
 */
using System.Collections.Generic;
using System.IO;
using JalbeVia.Data.Attainments.SaveData;
using JalbeVia.Tools;
using Xunit;

namespace Tests
{
    public class AttainmentTests
    {
        [Fact]
        public void SaveDataReadsBackWhatItWrote()
        {
            // The first stage has a negative dictionary key and a count of 300, above the byte
            // range, so both need the full short. The second stage has a zero amount and an empty
            // dictionary, which covers the empty case.
            var saved = new AttainmentSaveData
            {
                Type = 1203,
                ClassIndex = 2,
                Completed = true,
                ClassSaveData = new[]
                {
                    new AttainmentClassSaveData
                    {
                        StageIndex = 1,
                        Completed = false,
                        StageSaveData = new[]
                        {
                            new AttainmentStageSaveData { Amount = 5000, RepeatableAmount = 3, Completed = true, Claimed = true, ClaimedCount = new Dictionary<int, short> { [4] = 2, [-1] = 300 } },
                            new AttainmentStageSaveData { Amount = 0, ClaimedCount = new Dictionary<int, short>() }
                        }
                    }
                }
            };
            var ms = new MemoryStream();
            saved.Write(new ByteWriter(ms));

            // The read goes through a new stream over the copied bytes, so it starts at position
            // 0. The writing stream's position is left at its end.
            var read = new AttainmentSaveData();
            read.Read(new ByteReader(new MemoryStream(ms.ToArray())));

            Assert.Equal(1203, read.Type);
            Assert.Equal(2, read.ClassIndex);
            Assert.True(read.Completed);
            var cls = Assert.Single(read.ClassSaveData);
            Assert.Equal(1, cls.StageIndex);
            Assert.Equal(2, cls.StageSaveData.Length);
            Assert.Equal(5000, cls.StageSaveData[0].Amount);
            Assert.Equal(3, cls.StageSaveData[0].RepeatableAmount);
            Assert.True(cls.StageSaveData[0].Claimed);
            // xUnit compares the two dictionaries entry by entry, so both keys and both counts
            // must come back unchanged.
            Assert.Equal(saved.ClassSaveData[0].StageSaveData[0].ClaimedCount, cls.StageSaveData[0].ClaimedCount);
            Assert.Empty(cls.StageSaveData[1].ClaimedCount);
        }
    }
}
