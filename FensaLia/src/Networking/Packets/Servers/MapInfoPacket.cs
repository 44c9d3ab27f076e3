/*
 * Reads four 4-byte integers, then map name and music as 4-byte-length UTF-8 strings, in the order
 * shown.
 */
namespace FensaLia.Networking.Packets.Servers
{
  using FensaLia.Networking.Packets.Utils;

  public class MapInfoPacket : Packet
  {
    public int width;
    public int height;
    public int worldId;
    public int playerId;
    public string mapName;
    public string mapMusic;

    public override PacketType Type { get { return PacketType.MAPINFO; } }

    public override void Read(PacketReader r)
    {
      width = r.ReadInt32();
      height = r.ReadInt32();
      worldId = r.ReadInt32();
      playerId = r.ReadInt32();
      mapName = r.ReadUTF32();
      mapMusic = r.ReadUTF32();
    }
  }
}
