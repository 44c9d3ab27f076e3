/*
 * Reads gold as one 4-byte integer; nothing else follows.
 */
namespace FensaLia.Networking.Packets.Servers
{
  using FensaLia.Networking.Packets.Utils;

  public class UpdateGoldPacket : Packet
  {
    public int gold;

    public override PacketType Type { get { return PacketType.UPDATEGOLD; } }

    public override void Read(PacketReader r)
    {
      gold = r.ReadInt32();
    }
  }
}
