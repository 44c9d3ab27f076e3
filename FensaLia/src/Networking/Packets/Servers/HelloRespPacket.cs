/*
 * Reads a 16-bit display value followed by two strings, each prefixed by a 4-byte byte length and
 * UTF-8 encoded.
 */
namespace FensaLia.Networking.Packets.Servers
{
  using FensaLia.Networking.Packets.Utils;

  public class HelloRespPacket : Packet
  {
    public short display;
    public string challengeData;
    public string linkedEmail;

    public override PacketType Type { get { return PacketType.HELLORESP; } }

    public override void Read(PacketReader r)
    {
      display = r.ReadInt16();
      challengeData = r.ReadUTF32();
      linkedEmail = r.ReadUTF32();
    }
  }
}
