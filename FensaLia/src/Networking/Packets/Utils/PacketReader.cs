/*
 * Binary reader for the protocol's formats: doubles as 16-bit tenths, floats with reversed bytes,
 * and strings with 1-, 2- or 4-byte length prefixes.
 */
namespace FensaLia.Networking.Packets.Utils
{
  using Microsoft.Xna.Framework;
  using System;
  using System.IO;

  public class PacketReader : BinaryReader
  {
    public PacketReader(MemoryStream input) : base(input, System.Text.Encoding.UTF8)
    {
    }

    public override short ReadInt16()
    {
      return base.ReadInt16();
    }

    public Vector2 readVector2 ()
    {
      return new Vector2((float) ReadDouble(), (float) ReadDouble());
    }

    public override double ReadDouble()
    {
      // Doubles travel as 16-bit tenths: 125 reads as 12.5, so the range is -3276.8 to 3276.7.
      return ReadInt16() / 10.0; // difference of 0.10 is ok
    }

    public override ushort ReadUInt16()
    {
      return base.ReadUInt16();
    }

    public override int ReadInt32()
    {
      return base.ReadInt32();
    }

    public override float ReadSingle()
    {
      // Reverses the four bytes before BitConverter, so on a little-endian machine floats are read
      // big-endian.
      byte[] b = base.ReadBytes(4);
      Array.Reverse(b);
      return BitConverter.ToSingle(b, 0);
    }

    public string ReadUTF32()
    {
      // Reads a 4-byte byte length, then UTF-8; ReadUTF16 and ReadUTF8 differ only in using a
      // 2-byte or 1-byte length.
      return System.Text.Encoding.UTF8.GetString(ReadBytes(ReadInt32()));
    }

    public string ReadUTF16()
    {
      return System.Text.Encoding.UTF8.GetString(ReadBytes(ReadInt16()));
    }

    public string ReadUTF8()
    {
      return System.Text.Encoding.UTF8.GetString(ReadBytes(ReadByte()));
    }
  }
}
