/*
 * Reads a 4-byte length, then that many raw bytes; ReadBytes returns fewer if the stream ends
 * early.
 */
namespace FensaLia.Networking.Packets.Servers
{
  using FensaLia.Networking.Packets.Utils;

  public class AdPacket : Packet
  {
    public byte[] pngBytes;

    public override PacketType Type { get { return PacketType.AD; } }

    public override void Read(PacketReader r)
    {
      pngBytes = r.ReadBytes(r.ReadInt32());
    }
  }
}
