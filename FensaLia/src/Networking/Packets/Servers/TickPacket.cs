/*
 * Decodes a world tick: a count-prefixed list of object snapshots, each with its own
 * count-prefixed stats, then a count-prefixed list of tiles. Tile fields are raw 16-bit values.
 * Object positions go through ReadDouble and are mirrored in Y.
 */
namespace FensaLia.Networking.Packets.Servers
{
  using FensaLia.Networking.Packets.Utils;

  using Microsoft.Xna.Framework;


  public class TickPacket : Packet
  {
    public ObjStats[] stats;
    public TileData[] tiles;

    public override PacketType Type { get { return PacketType.TICK; } }

    public override void Read(PacketReader r)
    {
      stats = new ObjStats[r.ReadInt32()];
      for (int i = 0; i < stats.Length; i++)
        stats[i] = new ObjStats(r);
      tiles = new TileData[r.ReadInt32()];
      for (int i = 0; i < tiles.Length; i++)
        tiles[i] = new TileData(r);
    }
  }

  public struct TileData
  {
    public short type;
    public short x;
    public short y;

    public TileData(PacketReader r)
    {
      type = r.ReadInt16();
      x = r.ReadInt16();
      y = r.ReadInt16();
    }
  }

  public struct ObjStats
  {
    public bool first;
    public short type;
    public int id;
    public Vector2 position;
    public Stat[] stats;

    public ObjStats(PacketReader r)
    {
      first = r.ReadBoolean();
      type = r.ReadInt16();
      id = r.ReadInt32();
      // Wire values 150 and 200 become (15.0, 20.0) here and (15.0, -20.0) after the next line.
      position = r.readVector2();
      position.Y = -position.Y; // Flip the Y for XNA positions.
      stats = new Stat[r.ReadInt32()];
      for (int i = 0; i < stats.Length; i++)
        stats[i] = new Stat(r);
    }
  }

  public struct Stat
  {
    public StatsType type;
    public DataType dType;
    public int value;
    public string strValue;

    /// <summary>
    /// dType picks the payload: one, two or four bytes into value, or a string with a one-byte
    /// length into strValue.
    /// </summary>
    public Stat(PacketReader r)
    {
      type = (StatsType)r.ReadByte();
      dType = (DataType)r.ReadByte();
      // Struct constructors must assign every field. These defaults stay for any dType the switch
      // does not list, and in that case no payload is read.
      value = 0;
      strValue = "";
      switch (dType)
      {
        case DataType.Byte:
          value = r.ReadByte();
          return;
        case DataType.Short:
          value = r.ReadInt16();
          return;
        case DataType.Int:
          value = r.ReadInt32();
          return;
        case DataType.String:
          strValue = r.ReadUTF8();
          return;
      }
    }
  }
}
