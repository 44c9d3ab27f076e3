/*
 * Reads one position as two 16-bit values divided by 10; unlike ObjStats, it keeps Y as sent.
 */
namespace FensaLia.Networking.Packets.Servers
{
  using Microsoft.Xna.Framework;

  using FensaLia.Networking.Packets.Utils;

  public class GotoPacket : Packet
  {
    public Vector2 position;

    public override PacketType Type { get { return PacketType.GOTO; } }

    public override void Read(PacketReader r)
    {
      position = r.readVector2();
    }
  }
}
