/*
 * Decodes a count-prefixed list of past deaths. Each DeathInfo consumes a fixed 44 bytes, so the
 * body is 4 + 44 × count bytes.
 */
namespace FensaLia.Networking.Packets.Servers
{
  using FensaLia.Data;
  using FensaLia.Networking.Packets.Utils;

  public class DeathsPacket : Packet
  {
    public DeathInfo[] Deaths;

    public override PacketType Type { get { return PacketType.DEATHS; } }

    public override void Read(PacketReader r)
    {
      // A zero count gives an empty array; a negative count throws.
      Deaths = new DeathInfo[r.ReadInt32()];
      for (int i = 0; i < Deaths.Length; i++)
        Deaths[i] = new DeathInfo(r);
    }
  }

  public struct DeathInfo
  {
    public long Id;
    public short Level;
    public int Glory;
    public short Killer;
    public short Type;
    public short Skin;
    public short Mask1;
    public short Mask2;
    public Item[] Equips;
    public int ReviveCost;

    /// <summary>
    /// As a struct constructor it must assign every field; Equips always holds four items, each
    /// built from a 4-byte value.
    /// </summary>
    public DeathInfo(PacketReader r)
    {
      Id = r.ReadInt64();
      Level = r.ReadInt16();
      Glory = r.ReadInt32();
      Killer = r.ReadInt16();
      Type = r.ReadInt16();
      Skin = r.ReadInt16();
      Mask1 = r.ReadInt16();
      Mask2 = r.ReadInt16();
      Equips = new Item[4];
      for (int i = 0; i < 4; i++)
        Equips[i] = new Item(r.ReadInt32());
      ReviveCost = r.ReadInt32();
    }
  }
}
