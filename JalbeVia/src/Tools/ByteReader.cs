/*
 * Extends BinaryReader with the game's formats: points as two floats, times as DateTime binary
 * longs, varints, and strings whose UTF-8 byte length comes first as a byte, ushort or int. Each
 * string reader reads that prefix and hands it to ReadUtf8.
 */
using System;
using System.IO;
using System.Text;
using JalbeVia.Geometry;

namespace JalbeVia.Tools
{
    /// <summary>
    /// Reads what ByteWriter writes; a read past the end throws EndOfStreamException.
    /// </summary>
    public class ByteReader : BinaryReader
    {
        public ByteReader(Stream input) : base(input, Encoding.UTF8) { }

        public bool ReadBool()
        {
            return ReadBoolean();
        }

        public float ReadFloat()
        {
            return ReadSingle();
        }

        public GamePoint ReadPoint()
        {
            return new GamePoint(ReadSingle(), ReadSingle());
        }

        public DateTime ReadDateTime()
        {
            return DateTime.FromBinary(ReadInt64());
        }

        public int ReadVarint()
        {
            return Read7BitEncodedInt();
        }

        public string ReadString8()
        {
            return ReadUtf8(ReadByte());
        }

        public string ReadString16()
        {
            return ReadUtf8(ReadUInt16());
        }

        public string ReadString32()
        {
            return ReadUtf8(ReadInt32());
        }

        private string ReadUtf8(int length)
        {
            byte[] bytes = ReadBytes(length);
            // ReadBytes returns fewer bytes at the end of the stream instead of throwing, so a
            // short count is turned into the exception here.
            if (bytes.Length != length)
                throw new EndOfStreamException();
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
