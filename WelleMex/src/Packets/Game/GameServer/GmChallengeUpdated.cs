/*
 * Reports a challenge's new tier and value. The challenge enum is narrowed to one byte, so its
 * values must stay within 0–255, and the value goes out as a varint.
 */
using JalbeVia.Data;
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmChallengeUpdated : GmPacket
    {
        public override GmPacketType Type { get { return GmPacketType.ChallengeUpdated; } }

        public Challenge Challenge;
        public byte Tier;
        public int Value;
       
        public override void Write(ByteWriter w)
        {
            w.Write((byte)Challenge);
            w.Write(Tier);
            w.WriteVarint(Value);
        }

        public override void Read(ByteReader r)
        {
            Challenge = (Challenge)r.ReadByte();
            Tier = r.ReadByte();
            Value = r.ReadVarint();
        }
    }
}
