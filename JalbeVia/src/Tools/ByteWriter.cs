using System;
using System.IO;
using System.Text;
using JalbeVia.Geometry;

namespace JalbeVia.Tools
{
    /// <summary>
    /// Little-endian writer for packets and save data; ByteReader reads back what it writes.
    /// Strings carry a UTF-8 byte length of 8, 16 or 32 bits; varints are 7 bits a byte.
    /// </summary>
    public class ByteWriter : BinaryWriter
    {
        public ByteWriter(Stream output) : base(output, Encoding.UTF8) { }

        public void Write(GamePoint point)
        {
            Write(point.X);
            Write(point.Y);
        }

        public void Write(DateTime time)
        {
            Write(time.ToBinary());
        }

        public void WriteVarint(int value)
        {
            Write7BitEncodedInt(value);
        }

        public void WriteString8(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? "");
            Write((byte)bytes.Length);
            Write(bytes, 0, (byte)bytes.Length);
        }

        public void WriteString16(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? "");
            Write((ushort)bytes.Length);
            Write(bytes, 0, (ushort)bytes.Length);
        }

        public void WriteString32(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? "");
            Write(bytes.Length);
            Write(bytes);
        }
    }
}
