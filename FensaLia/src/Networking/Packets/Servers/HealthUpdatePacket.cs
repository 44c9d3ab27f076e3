/*
 * Reads health and shield as raw 16-bit values, without the division by 10 that ReadDouble
 * applies.
 */
namespace FensaLia.Networking.Packets.Servers
{
  using FensaLia.Networking.Packets.Utils;

  public class HealthUpdatePacket : Packet
  {
    public short Health;
    public short Shield;

    public override PacketType Type { get { return PacketType.HEALTHUPDATE; } }

    public override void Read(PacketReader r)
    {
      Health = r.ReadInt16();
      Shield = r.ReadInt16();
    }
  }
}
