/*
 * Reads an object id, a length-prefixed text and a 4-byte Color that stays a raw integer, not an
 * XNA Color.
 */
namespace FensaLia.Networking.Packets.Servers
{
  using FensaLia.Networking.Packets.Utils;

  public class MessagePacket : Packet
  {
    public int ObjId;
    public string Message;
    public int Color;

    public override PacketType Type { get { return PacketType.MESSAGE; } }

    public override void Read(PacketReader r)
    {
      ObjId = r.ReadInt32();
      Message = r.ReadUTF32();
      Color = r.ReadInt32();
    }
  }
}
