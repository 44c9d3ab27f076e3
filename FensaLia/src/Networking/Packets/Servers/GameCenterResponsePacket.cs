/*
 * Reads three strings in order, each as a 4-byte byte length followed by that many UTF-8 bytes.
 */
namespace FensaLia.Networking.Packets.Servers
{
  using FensaLia.Networking.Packets.Utils;

  public class GameCenterResponsePacket : Packet
  {
    public string name;
    public string uuid;
    public string auth;

    public override PacketType Type { get { return PacketType.GCRES; } }

    public override void Read(PacketReader r)
    {
      name = r.ReadUTF32();
      uuid = r.ReadUTF32();
      auth = r.ReadUTF32();
    }
  }
}
