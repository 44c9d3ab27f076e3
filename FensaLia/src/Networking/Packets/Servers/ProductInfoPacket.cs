/*
 * Reads a one-byte count, so there are at most 255 products, then interleaved id and amount pairs;
 * ids[i] matches amounts[i].
 */
namespace FensaLia.Networking.Packets.Servers
{
  using FensaLia.Networking.Packets.Utils;

  public class ProductInfoPacket : Packet
  {
    public string[] ids;
    public int[] amounts;

    public override PacketType Type { get { return PacketType.PRODUCTINFO; } }

    public override void Read(PacketReader r)
    {
      ids = new string[r.ReadByte()];
      amounts = new int[ids.Length];
      for (int i = 0; i < ids.Length; i++)
      {
        ids[i] = r.ReadUTF32();
        amounts[i] = r.ReadInt32();
      }
    }
  }
}
