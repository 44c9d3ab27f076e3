/*
 * Announces a discovered essence type as a varint.
 */
using JalbeVia.Data;
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmDiscoverEssence : GmPacket
    {
        public override GmPacketType Type { get { return GmPacketType.DiscoverEssence; } }
        
        public EssenceType EssenceType;

        public override void Read(ByteReader r)
        {
            EssenceType = (EssenceType) r.ReadVarint();
        }

        public override void Write(ByteWriter w)
        {
            // The cast to short truncates enum values outside the short range before encoding, and
            // Read casts the decoded int straight back to the enum.
            w.WriteVarint((short)EssenceType);
        }
    }
}
