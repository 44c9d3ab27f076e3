/*
 * Reads a reconnect target: a length-prefixed ip string, a 4-byte port and an optional flag.
 */
namespace FensaLia.Networking.Packets.Servers
{
  using FensaLia.Networking.Packets.Utils;

  public class ReconnectPacket : Packet
  {
    public string ip;
    public int port;
    public bool testing;

    public override PacketType Type { get { return PacketType.RECONNECT; } }

    public override void Read(PacketReader r)
    {
      ip = r.ReadUTF32();
      port = r.ReadInt32();
      // The flag may be absent at the end of the data; any read failure sets testing to true.
      try
      {
        testing = r.ReadBoolean();
      }
      catch
      {
        testing = true;
      }
    }
  }
}
