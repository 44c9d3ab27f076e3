/*
 * Reads an area-effect event from the server in the fixed field order below.
 */
namespace FensaLia.Networking.Packets.Servers
{
  using Microsoft.Xna.Framework;

  using FensaLia.Networking.Packets.Utils;

  public class AOEPacket : Packet
  {
    public int objId;
    public int projId;
    public double radius;
    public short damage;
    public Vector2 target;
    public Color color;
    public bool self;

    public override PacketType Type { get { return PacketType.AOE; } }

    public override void Read (PacketReader r)
    {
      objId = r.ReadInt32();
      projId = r.ReadInt32();
      // ReadDouble is a 16-bit value divided by 10, so wire 35 gives a radius of 3.5.
      radius = r.ReadDouble(); // (Radius * 10)
      damage = r.ReadInt16();
      target = r.readVector2(); // (x, y)
      // Arguments are evaluated left to right, so the three bytes are taken in stream order.
      color = new Color(r.ReadByte(), r.ReadByte(), r.ReadByte()); // RGB
      self = r.ReadBoolean();
    }
  }
}
