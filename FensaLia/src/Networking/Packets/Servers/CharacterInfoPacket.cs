/*
 * Decodes character-select data. It reads three account integers and a count-prefixed list of
 * CharInfo records. Then come a 4-byte-length UTF-8 string and a count-prefixed list of 16-bit
 * values.
 */
namespace FensaLia.Networking.Packets.Servers
{
  using FensaLia.Data;
  using FensaLia.Networking.Packets.Utils;

  public class CharacterInfoPacket : Packet
  {
    /// <summary>
    /// The 1000 only lasts until Read, which always overwrites it from the stream.
    /// </summary>
    public int nextSlotCost = 1000;

    public int charsAvailable;
    public int currentGold;
    public CharInfo[] chars;
    public string gcplayerId;
    public short[] unlocked;

    public override PacketType Type { get { return PacketType.CHARINFO; } }

    public override void Read(PacketReader r)
    {
      charsAvailable = r.ReadInt32();
      currentGold = r.ReadInt32();
      nextSlotCost = r.ReadInt32();
      // A zero count leaves an empty array, and each CharInfo record is read in stream order.
      chars = new CharInfo[r.ReadInt32()];
      for (int i = 0; i < chars.Length; i++)
        chars[i] = CharInfo.read(r);
      gcplayerId = r.ReadUTF32();
      unlocked = new short[r.ReadInt32()];
      for (int i = 0; i < unlocked.Length; i++)
        unlocked[i] = r.ReadInt16();
    }
  }

  public struct CharInfo
  {
    public int charId;
    public short type;
    public byte level;
    public Item[] items;
    public short skin;
    public short mask1;
    public short mask2;

    /// <summary>
    /// Reads a fixed 29-byte record: 4 + 2 + 1 bytes, four 4-byte item values, then three 16-bit
    /// values.
    /// </summary>
    public static CharInfo read(PacketReader r)
    {
      CharInfo ret = new CharInfo();
      ret.charId = r.ReadInt32();
      ret.type = r.ReadInt16();
      ret.level = r.ReadByte();
      ret.items = new Item[4];
      for (int i = 0; i < 4; i++)
        ret.items[i] = new Item(r.ReadInt32());
      ret.skin = r.ReadInt16();
      ret.mask1 = r.ReadInt16();
      ret.mask2 = r.ReadInt16();
      return ret;
    }
  }
}
