/*
 * Requests an attainment reward. The fields go out as an Int16 AttainmentType, single bytes for
 * ClassIndex and StageIndex, then a bool, and Read takes them in that order. Each index is
 * therefore limited to 0–255.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.Client
{
    public class GmClaimAttainmentReward : GmPacket
    {
        public short AttainmentType;
        public byte ClassIndex;
        public byte StageIndex;
        public bool IsDailyGold;
        public override GmPacketType Type => GmPacketType.ClaimAttainmentReward;

        public override void Write(ByteWriter w)
        {
            w.Write(AttainmentType);
            w.Write(ClassIndex);
            w.Write(StageIndex);
            w.Write(IsDailyGold);
        }

        public override void Read(ByteReader r)
        {
            AttainmentType = r.ReadInt16();
            ClassIndex = r.ReadByte();
            StageIndex = r.ReadByte();
            IsDailyGold = r.ReadBool();
        }
    }
}
