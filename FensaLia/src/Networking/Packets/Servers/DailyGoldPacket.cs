/*
 * Reads two single bytes, so gold and bonus range from 0 to 255, followed by an 8-byte time value.
 */
namespace FensaLia.Networking.Packets.Servers
{
  using FensaLia.Networking.Packets.Utils;

  public class DailyGoldPacket : Packet
  {
    public byte gold;
    public byte bonus;
    public long time;

    public override PacketType Type { get { return PacketType.DAILYGOLD; } }

    public override void Read(PacketReader r)
    {
      gold = r.ReadByte();
      bonus = r.ReadByte();
      time = r.ReadInt64();
    }
  }
}
