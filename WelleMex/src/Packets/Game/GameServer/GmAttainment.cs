/*
 * Bundles an attainment and its save data into one packet by handing the writer or reader to each
 * object's own Write and Read. The attainment always comes first. Read builds fresh instances
 * before filling them.
 */
using JalbeVia.Data.Attainments;
using JalbeVia.Data.Attainments.SaveData;
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmAttainment : GmPacket
    {
        public override GmPacketType Type { get { return GmPacketType.Attainment; } }

        public Attainment Attainment;
        public AttainmentSaveData SaveData;

        /// <summary>
        /// Both fields must be set before writing, because each is dereferenced to call its own
        /// Write.
        /// </summary>
        public override void Write(ByteWriter w)
        {
            Attainment.Write(w);
            SaveData.Write(w);
        }

        public override void Read(ByteReader r)
        {
            Attainment = new Attainment();
            Attainment.Read(r);

            SaveData = new AttainmentSaveData();
            SaveData.Read(r);
        }
    }
}
