/*
 * Reads an effect event: object id, area, a one-byte effect and a 4-byte value.
 */
namespace FensaLia.Networking.Packets.Servers
{
  using FensaLia.Networking.Packets.Utils;

  public class PlayEffectPacket : Packet
  {
    public int objId;
    public double area;
    public byte effect;
    public int value;

    public override PacketType Type { get { return PacketType.PLAYEFFECT; } }

    public override void Read(PacketReader r)
    {
      objId = r.ReadInt32();
      // Area arrives as a 4-byte integer in tenths, not through the 16-bit ReadDouble, so 25
      // becomes 2.5.
      area = r.ReadInt32() / 10d;
      effect = r.ReadByte();
      value = r.ReadInt32();
    }
  }
}
