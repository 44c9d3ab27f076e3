/*
 * Stores progress on one attainment: its Type, the index of the current class, a completion flag
 * and one AttainmentClassSaveData per class. FromAttainment creates a fresh record from a
 * definition. Write and Read keep the order Int16 Type, byte ClassIndex, bool Completed, Int16
 * class count, then each class record.
 */
using System.Linq;
using DarzaInternalNet.Attainments;

namespace JalbeVia.Data.Attainments.SaveData
{
    public class AttainmentSaveData
    {
        public short Type { get; set; }
        public byte ClassIndex { get; set; }
        public bool Completed { get; set; }
        public AttainmentClassSaveData[] ClassSaveData { get; set; }

        /// <summary>
        /// ClassSaveData keeps the order of attainment.Classes, so ClassIndex points into both
        /// arrays alike.
        /// </summary>
        public static AttainmentSaveData FromAttainment(Attainment attainment) => new AttainmentSaveData
        {
            Type = attainment.Type,
            ClassIndex = 0,
            Completed = false,
            ClassSaveData = attainment.Classes.Select(AttainmentClassSaveData.FromAttainmentClass).ToArray()
        };

        public void Write(Tools.ByteWriter w)
        {
            w.Write(Type);
            w.Write(ClassIndex);
            w.Write(Completed);
            w.Write((short)ClassSaveData.Length);

            foreach (var classSaveData in ClassSaveData)
                classSaveData.Write(w);
        }

        public void Read(Tools.ByteReader r)
        {
            Type = r.ReadInt16();
            ClassIndex = r.ReadByte();
            Completed = r.ReadBool();

            var classSaveData = new System.Collections.Generic.List<AttainmentClassSaveData>();

            var classesCount = r.ReadInt16();

            for (var i = 0; i < classesCount; i++)
            {
                var current = new AttainmentClassSaveData();
                current.Read(r);
                classSaveData.Add(current);
            }

            ClassSaveData = classSaveData.ToArray();
        }
    }
}
