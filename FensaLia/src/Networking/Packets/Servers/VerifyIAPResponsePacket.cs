/*
 * Carries no payload; the inherited empty Read consumes nothing after the id.
 */
namespace FensaLia.Networking.Packets.Servers
{
  using FensaLia.Networking.Packets.Utils;

  public class VerifyIAPResponsePacket : Packet
  {
    public override PacketType Type { get { return PacketType.VERIFYIAPRESP; } }
  }
}
