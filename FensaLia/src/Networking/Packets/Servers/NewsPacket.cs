/*
 * Decodes a count-prefixed list of news entries, each made of three length-prefixed strings.
 */
namespace FensaLia.Networking.Packets.Servers
{
  using FensaLia.Networking.Packets.Utils;

  public class NewsPacket : Packet
  {
    public NewsItem[] news;

    public override PacketType Type { get { return PacketType.NEWS; } }

    public override void Read(PacketReader r)
    {
      news = new NewsItem[r.ReadInt32()];
      for (int i = 0; i < news.Length; i++)
      {
        // Object initializers run in written order, so the strings are read as title, then
        // message, then image.
        NewsItem o = new NewsItem
        {
          Title = r.ReadUTF32(),
          Message = r.ReadUTF32(),
          Image = r.ReadUTF32()
        };
        news[i] = o;
      }
    }
  }

  public struct NewsItem
  {
    public string Title { get; set; }
    public string Message { get; set; }
    public string Image { get; set; }
  }
}
