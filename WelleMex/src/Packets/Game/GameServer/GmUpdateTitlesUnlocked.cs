/*
 * Lists unlocked title ids as an Int16 count followed by each id as a fixed Int16.
 */
using System.Collections.Generic;
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmUpdateTitlesUnlocked : GmPacket
    {
        public List<short> TitlesUnlocked;
        public override GmPacketType Type => GmPacketType.UpdateTitlesUnlocked;

        public override void Write(ByteWriter w)
        {
            w.Write((short) TitlesUnlocked.Count);
            foreach (short unlocked in TitlesUnlocked)
            {
                w.Write(unlocked);
            }
        }

        public override void Read(ByteReader r)
        {
            short count = r.ReadInt16();
            // The count presizes the list. A negative Int16 would make the List constructor throw
            // ArgumentOutOfRangeException and end the read.
            TitlesUnlocked = new List<short>(count);
            for (int i = 0; i < count; i++)
            {
                TitlesUnlocked.Add(r.ReadInt16());
            }
        }
    }
}
