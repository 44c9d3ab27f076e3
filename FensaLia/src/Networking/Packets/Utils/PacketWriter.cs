/*
 * Binary writer that mirrors PacketReader: tenths for doubles, reversed float bytes, and
 * 4-byte-length UTF-8 strings.
 */
namespace FensaLia.Networking.Packets.Utils
{
  using Microsoft.Xna.Framework;
  using System;
  using System.IO;

  public class PacketWriter : BinaryWriter
  {
    public PacketWriter(MemoryStream input) : base(input)
    {
    }

    public override void Write(short value)
    {
      base.Write(value);
    }

    public void Write(Vector2 value) {
      Write((double)value.X);
      Write((double)value.Y);
    }

    public override void Write(ushort value)
    {
      // Reinterpreted as a short, which keeps the same two bytes.
      base.Write((short)value);
    }

    public override void Write(double value)
    {
      // Mirrors ReadDouble: 12.54 becomes 125.4 and the short cast truncates it to 125; values
      // beyond short range do not round-trip.
      base.Write((short)(value * 10));
    }

    public override void Write(int value)
    {
      base.Write(value);
    }

    public override void Write(float value)
    {
      byte[] b = BitConverter.GetBytes(value);
      Array.Reverse(b);
      base.Write(b);
    }

    public override void Write(string value)
    {
      byte[] b = System.Text.Encoding.UTF8.GetBytes(value);
      // Uses the 4-byte Write(int), matching ReadUTF32 on the reading side.
      Write(b.Length);
      base.Write(b);
    }

    public static int ToInt32(byte[] data)
    {
      return BitConverter.ToInt32(data, 0);
    }

    public static void BlockCopyInt32(byte[] data, int int32)
    {
      byte[] temp = BitConverter.GetBytes(int32);
      // Overwrites only data[0..3], in BitConverter byte order; data needs at least four bytes.
      data[0] = temp[0];
      data[1] = temp[1];
      data[2] = temp[2];
      data[3] = temp[3];
    }
  }
}
