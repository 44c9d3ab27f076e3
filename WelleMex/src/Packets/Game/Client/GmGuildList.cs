/*
 * Serializes a guild member list as a varint count followed by each member in order, with
 * GuildMember.Parse and GuildMember.Write handling each entry.
 */
#nullable disable
using JalbeVia.Tools;
using JalbeVia.Structures;

namespace WelleMex.Packets.Game.Client
{
    public class GmGuildList : GmPacket
    {
        public GuildMember[] Members;

        public override GmPacketType Type => GmPacketType.GuildListResp;

        public override void Read(ByteReader r)
        {
            // The count read first sizes the array, so an empty list is just a varint zero with no
            // members after it.
            Members = new GuildMember[r.ReadVarint()];
            for (int i = 0; i < Members.Length; i++)
            {
                Members[i] = GuildMember.Parse(r);
            }
        }

        public override void Write(ByteWriter w)
        {
            // Members must be non-null here, since its Length is read without a check.
            w.WriteVarint(Members.Length);
            foreach (GuildMember member in Members)
            {
                member.Write(w);
            }
        }
    }
}
