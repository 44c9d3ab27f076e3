/*
 * Reads a one-byte success flag, then an error string that is on the wire whether or not the call
 * succeeded.
 */
namespace FensaLia.Networking.Packets.Servers
{
  using FensaLia.Networking.Packets.Utils;

  public class GuildModifyResponsePacket : Packet
  {
    public bool Success;
    public string Error;

    public override PacketType Type { get { return PacketType.GUILDMODIFYRESPONSE; } }

    public override void Read(PacketReader r)
    {
      Success = r.ReadBoolean();
      Error = r.ReadUTF32();
    }
  }
}
