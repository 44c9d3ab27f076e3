/*
 * Server notice of a challenge change: two single bytes, then a 4-byte value, read in that order,
 * 6 bytes in total.
 */
namespace FensaLia.Networking.Packets.Servers
{
  using FensaLia.Networking.Packets.Utils;

  public class ChallengeUpdatedPacket : Packet
  {
    public byte Challenge;
    public byte NewTier;
    public int Value;

    public override PacketType Type { get { return PacketType.CHALLENGEUPDATED; } }

    public override void Read(PacketReader r)
    {
      Challenge = r.ReadByte();
      NewTier = r.ReadByte();
      Value = r.ReadInt32();
    }
  }
}
