/*
 * Decodes a count-prefixed guild roster, where each member is a length-prefixed name and a
 * one-byte rank.
 */
namespace FensaLia.Networking.Packets.Servers
{
  using FensaLia.Data;
  using FensaLia.Networking.Packets.Utils;

  public class GuildListPacket : Packet
  {
    public SimpleGuildMember[] Members;

    public override PacketType Type { get { return PacketType.GUILDLIST; } }

    public override void Read(PacketReader r)
    {
      Members = new SimpleGuildMember[r.ReadInt32()];
      for (int i = 0; i < Members.Length; i++)
      {
        // m is a struct, so Read fills this local copy, and the filled value is then stored into
        // the array.
        SimpleGuildMember m = new SimpleGuildMember();
        m.Read(r);
        Members[i] = m;
      }
    }
  }

  public struct SimpleGuildMember
  {
    public string Name;
    public GuildRank Rank;

    public void Read(PacketReader r)
    {
      Name = r.ReadUTF32();
      // The byte is cast unchecked, so values outside GuildRank's members are kept as they are.
      Rank = (GuildRank)r.ReadByte();
    }
  }
}
