/*
 * Client request whose only payload is the object id, written as a 4-byte integer; it has no Read
 * logic of its own.
 */
namespace FensaLia.Networking.Packets.Clients
{
  using FensaLia.Networking.Packets.Utils;

  public class ActivateObjectPacket : Packet
  {
    public int objId;

    public override PacketType Type { get { return PacketType.ACTIVATEOBJECT; } }

    public override void Write(PacketWriter w)
    {
      w.Write(objId);
    }
  }
}
