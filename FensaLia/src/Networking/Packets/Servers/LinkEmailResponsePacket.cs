/*
 * Reads a one-byte flag and an error string; the string is always read, even on success.
 */
namespace FensaLia.Networking.Packets.Servers
{
  using FensaLia.Networking.Packets.Utils;

  public class LinkEmailResponsePacket : Packet
  {
    public bool Success;
    public string Error;

    public override PacketType Type { get { return PacketType.LINKEMAILRESPONSE; } }

    public override void Read(PacketReader r)
    {
      Success = r.ReadBoolean();
      Error = r.ReadUTF32();
    }
  }
}
