/*
 * Decodes a world update in fixed order: an update id, count-prefixed projectiles, count-prefixed
 * removed object ids, then count-prefixed chat lines. Each count is a 4-byte integer, and a zero
 * count leaves an empty array.
 */
namespace FensaLia.Networking.Packets.Servers
{
  using FensaLia.Networking.Packets.Utils;

  using Microsoft.Xna.Framework;

  public class UpdatePacket : Packet
  {
    public int updateId;
    public ProjData[] projectiles;
    public int[] removed;
    public ChatItem[] chats;

    public override PacketType Type { get { return PacketType.UPDATE; } }

    public override void Read(PacketReader r)
    {
      updateId = r.ReadInt32();
      projectiles = new ProjData[r.ReadInt32()];
      for (int i = 0; i < projectiles.Length; i++)
        projectiles[i] = new ProjData(r);
      removed = new int[r.ReadInt32()];
      for (int i = 0; i < removed.Length; i++)
        removed[i] = r.ReadInt32();
      chats = new ChatItem[r.ReadInt32()];
      for (int i = 0; i < chats.Length; i++)
        chats[i] = new ChatItem(r);
    }
  }

  public struct ProjData
  {
    public int id;
    public short damage;
    public float angle;
    public int owner;
    public byte index;
    public Vector2 position;

    public ProjData(PacketReader r)
    {
      id = r.ReadInt32();
      damage = r.ReadInt16();
      // ReadDouble gives tenths from 16 bits, so wire 157 is 15.7, which the next line negates to
      // -15.7.
      angle = (float) r.ReadDouble();
      angle *= -1;
      owner = r.ReadInt32();
      index = r.ReadByte();
      // Position is two tenths values, with Y left as sent, unlike ObjStats.
      position = r.readVector2();
    }
  }

  public struct ChatItem
  {
    public string text;
    public string owner;
    public bool player;

    /// <summary>
    /// Reads text and owner as length-prefixed strings, then a one-byte flag.
    /// </summary>
    public ChatItem(PacketReader r)
    {
      text = r.ReadUTF32();
      owner = r.ReadUTF32();
      player = r.ReadBoolean();
    }
  }
}
