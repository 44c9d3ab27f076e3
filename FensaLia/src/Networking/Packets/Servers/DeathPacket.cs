/*
 * Reads a fixed 20-byte body: a 4-byte glory count, an 8-byte death id, then a 4-byte revive cost
 * and a 4-byte discount.
 */
namespace FensaLia.Networking.Packets.Servers
{
  using FensaLia.Networking.Packets.Utils;

  public class DeathPacket : Packet
  {
    public int GloryEarned;
    public long DeathId;
    public int ReviveCost;
    public int Discount;

    public override PacketType Type { get { return PacketType.DEATH; } }

    public override void Read(PacketReader r)
    {
      GloryEarned = r.ReadInt32();
      DeathId = r.ReadInt64();
      ReviveCost = r.ReadInt32();
      Discount = r.ReadInt32();
    }
  }
}
