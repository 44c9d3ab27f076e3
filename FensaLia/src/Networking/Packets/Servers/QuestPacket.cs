/*
 * Reads a single 4-byte object id; the packet carries nothing else.
 */
namespace FensaLia.Networking.Packets.Servers
{
  using FensaLia.Networking.Packets.Utils;

  public class QuestPacket : Packet
  {
    public int objId;

    public override PacketType Type { get { return PacketType.QUEST; } }

    public override void Read(PacketReader r)
    {
      objId = r.ReadInt32();
    }
  }
}
