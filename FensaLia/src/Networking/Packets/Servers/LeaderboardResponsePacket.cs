/*
 * Decodes one leaderboard: a one-byte board kind, a 4-byte count, then that many Hero records read
 * in stream order.
 */
namespace FensaLia.Networking.Packets.Servers
{
  using FensaLia.Data;
  using FensaLia.Networking.Packets.Clients;
  using FensaLia.Networking.Packets.Utils;

  public class LeaderboardResponsePacket : Packet
  {
    public LeaderboardType type;
    public Hero[] heroes;

    public override PacketType Type { get { return PacketType.LEADERBOARDRESP; } }

    public override void Read(PacketReader r)
    {
      type = (LeaderboardType) r.ReadByte();
      int c = r.ReadInt32();
      // A count of 0 leaves an empty array.
      heroes = new Hero[c];
      for (int i = 0; i < c; i++)
      {
        heroes[i] = new Hero(r);
      }
    }
  }

  public struct Hero
  {
    public short level;
    public int glory;
    public string name;
    public short killer;
    public short type;
    public short skin;
    public short mask1;
    public short mask2;
    public Item[] equips;

    /// <summary>
    /// Reads a 16-bit level, a 4-byte glory value, a length-prefixed name, five 16-bit values and
    /// four 4-byte item values; the name makes the record size vary.
    /// </summary>
    public Hero(PacketReader r)
    {
      level = r.ReadInt16();
      glory = r.ReadInt32();
      name = r.ReadUTF32();
      killer = r.ReadInt16();
      type = r.ReadInt16();
      skin = r.ReadInt16();
      mask1 = r.ReadInt16();
      mask2 = r.ReadInt16();
      equips = new Item[4];
      for (int i = 0; i < equips.Length; i++)
        equips[i] = new Item(r.ReadInt32());
    }
  }
}
