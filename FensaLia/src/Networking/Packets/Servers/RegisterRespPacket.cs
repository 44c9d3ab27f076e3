/*
 * Reads uuid then auth, each as a 4-byte byte length followed by UTF-8 text.
 */
namespace FensaLia.Networking.Packets.Servers
{
  using FensaLia.Networking.Packets.Utils;

  public class RegisterRespPacket : Packet
  {
    public string uuid;
    public string auth;

    public override PacketType Type { get { return PacketType.REGISTERRESP; } }

    public override void Read(PacketReader r)
    {
      uuid = r.ReadUTF32();
      auth = r.ReadUTF32();
    }
  }
}
