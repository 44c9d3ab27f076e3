/*
 * Tracks progress through one attainment class: the current stage index, a completion flag and one
 * progress record per stage. FromAttainmentClass builds the starting state from a class
 * definition. Write and Read store it as byte index, bool flag, Int16 stage count, then each stage
 * record in order.
 */
using System.Collections.Generic;
using System.Linq;
using DarzaInternalNet.Attainments;

namespace JalbeVia.Data.Attainments.SaveData
{
    public class AttainmentClassSaveData
    {
        public byte StageIndex { get; set; }
        public bool Completed { get; set; }
        public AttainmentStageSaveData[] StageSaveData { get; set; }

        public static AttainmentClassSaveData FromAttainmentClass(AttainmentClass attainment)
        {
            var saveData = new AttainmentClassSaveData();
            var list = new List<AttainmentStageSaveData>();

            // One empty record per defined stage, so StageSaveData[i] lines up with Stages[i]; a
            // class with three stages gets three records, each with an empty ClaimedCount that its
            // Write can count.
            for (var i = 0; i < attainment.Stages.Length; i++)
            {
                var stageSaveData = new AttainmentStageSaveData()
                {
                    ClaimedCount = new Dictionary<int, short>()
                };

                list.Add(stageSaveData);
            }

            saveData.StageIndex = 0;
            saveData.Completed = false;
            saveData.StageSaveData = list.ToArray();

            return saveData;
        }

        public void Write(Tools.ByteWriter w)
        {
            var classLength = StageSaveData.Length;

            w.Write(StageIndex);
            w.Write(Completed);
            // The stage count is cast to Int16, so it must stay at or below 32767 for Read to
            // recover it.
            w.Write((short)classLength);
            foreach (var i in StageSaveData)
                i.Write(w);
        }

        public void Read(Tools.ByteReader r)
        {
            var stageSaveData = new List<AttainmentStageSaveData>();
            StageIndex = r.ReadByte();
            Completed = r.ReadBool();
            var stageCount = r.ReadInt16();
            for (var i = 0; i < stageCount; i++)
            {
                var stage = new AttainmentStageSaveData();
                stage.Read(r);
                stageSaveData.Add(stage);
            }

            StageSaveData = stageSaveData.ToArray();
        }
    }
}
