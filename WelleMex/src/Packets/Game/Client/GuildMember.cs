using JalbeVia.Tools;
using WelleMex.Structures.Guilds;

namespace WelleMex.Packets.Game.Client
{
    /// <summary>
    /// One entry of a guild member list: the member's name and guild rank, written as the name
    /// then the rank byte.
    /// </summary>
    public struct GuildMember
    {
        public string Name;
        public GuildRank Rank;

        public void Write(ByteWriter w)
        {
            w.WriteString8(Name);
            w.Write((byte)Rank);
        }

        public static GuildMember Parse(ByteReader r)
        {
            return new GuildMember
            {
                Name = r.ReadString8(),
                Rank = (GuildRank)r.ReadByte()
            };
        }
    }
}
