/*
 * Wraps one AttainmentSaveData and hands the whole payload to its own Write and Read. Read
 * allocates a fresh instance each time before filling it.
 */
using JalbeVia.Data.Attainments.SaveData;
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmUpdateAttainmentSaveData : GmPacket
    {
        public AttainmentSaveData Data;
        public override GmPacketType Type => GmPacketType.UpdateAttainmentSaveData;

        public override void Write(ByteWriter w)
        {
            Data.Write(w);
        }

        public override void Read(ByteReader r)
        {
            Data = new AttainmentSaveData();
            Data.Read(r);
        }
    }
}
