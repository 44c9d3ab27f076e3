/*
 * Decodes the server list: a 4-byte count, then a name, an address and a one-byte status for each
 * entry.
 */
namespace FensaLia.Networking.Packets.Servers
{
  using FensaLia.Networking.Packets.Utils;

  public class ServerListPacket : Packet
  {
    public ServerInfo[] servers;

    public override PacketType Type { get { return PacketType.SERVERLIST; } }

    public override void Read(PacketReader r)
    {
      servers = new ServerInfo[r.ReadInt32()];

      for (int i = 0; i < servers.Length; i++)
      {
        // The initializer reads Name, IP and Status in written order; ServerInfo is a class, so
        // each entry is a separate object.
        servers[i] = new ServerInfo
        {
          Name = r.ReadUTF32(),
          IP = r.ReadUTF32(),
          Status = (ServerStatus)r.ReadByte()
        };
      }
    }
  }

  public class ServerInfo
  {
    public string Name;
    public string IP;
    public ServerStatus Status;
  }
}
