/*
 * Decodes an asset update: a one-byte status, then, only for Update, count-prefixed lists of XML
 * and image entries.
 */
namespace FensaLia.Networking.Packets.Servers
{
  using FensaLia.Networking.Packets.Utils;

  public class UpdateAssetsPacket : Packet
  {
    public UpdateStatus Status;
    public UpdatedXML[] UpdatedXmls;
    public UpdatedImage[] UpdatedImages;

    public override PacketType Type { get { return PacketType.UPDATEASSETS; } }

    public override void Read(PacketReader r)
    {
      Status = (UpdateStatus)r.ReadByte();
      // For any other status nothing more is read, and both arrays stay null.
      if (Status == UpdateStatus.Update)
      {
        UpdatedXmls = new UpdatedXML[r.ReadInt32()];
        for (int i = 0; i < UpdatedXmls.Length; i++)
        {
          UpdatedXML x = new UpdatedXML();
          x.Name = r.ReadUTF32();
          x.Version = r.ReadInt32();
          // Each entry is a name, a 4-byte version, a 4-byte length, then that many raw bytes; the
          // image loop below reads the same layout.
          int len = r.ReadInt32();
          x.Data = r.ReadBytes(len);
          UpdatedXmls[i] = x;
        }
        UpdatedImages = new UpdatedImage[r.ReadInt32()];
        for (int i = 0; i < UpdatedImages.Length; i++)
        {
          UpdatedImage x = new UpdatedImage();
          x.Name = r.ReadUTF32();
          x.Version = r.ReadInt32();
          int len = r.ReadInt32();
          x.Data = r.ReadBytes(len);
          UpdatedImages[i] = x;
        }
      }
    }
  }
}
