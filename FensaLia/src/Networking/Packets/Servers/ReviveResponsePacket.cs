/*
 * Reads a one-byte status, cast unchecked to ReviveStatus, then a 4-byte character id.
 */
namespace FensaLia.Networking.Packets.Servers
{
  using FensaLia.Networking.Packets.Utils;

  public class ReviveResponsePacket : Packet
  {
    public ReviveStatus status;
    public int charId;

    public override PacketType Type { get { return PacketType.REVIVERESP; } }

    public override void Read(PacketReader r)
    {
      status = (ReviveStatus)r.ReadByte();
      charId = r.ReadInt32();
    }
  }
}
