/*
 * Reads name, UUID and auth in that order, each as a 4-byte length followed by that many UTF-8
 * bytes.
 */
namespace FensaLia.Networking.Packets.Servers
{
  using FensaLia.Networking.Packets.Utils;

  public class RecoverEmailResponsePacket : Packet
  {
    public string Name;
    public string UUID;
    public string Auth;

    public override PacketType Type { get { return PacketType.RECOVEREMAILRESPONSE; } }

    public override void Read(PacketReader r)
    {
      Name = r.ReadUTF32();
      UUID = r.ReadUTF32();
      Auth = r.ReadUTF32();
    }
  }
}
