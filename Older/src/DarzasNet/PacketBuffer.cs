using System;

namespace DarzasNet
{
    /// <summary>
    /// Collects one packet from the stream: first its 4-byte size, then, after Resize to that
    /// size, the rest. Bytes holds the packet from its size on; Index is how much of it has come.
    /// </summary>
    public class PacketBuffer
    {
        private const int HEADER_SIZE = 4;

        public byte[] Bytes { get; private set; }
        public int Index { get; private set; }

        public PacketBuffer()
        {
            Reset();
        }

        /// <summary>
        /// A buffer as long as the bytes still missing, so a read never takes bytes of the next
        /// packet.
        /// </summary>
        public byte[] GetBuffer()
        {
            return new byte[BytesRemaining()];
        }

        /// <summary>
        /// Appends the first count bytes of data.
        /// </summary>
        public void Advance(int count, byte[] data)
        {
            Array.Copy(data, 0, Bytes, Index, count);
            Index += count;
        }

        /// <summary>
        /// Makes room for the whole packet, keeping what has come.
        /// </summary>
        public void Resize(int size)
        {
            byte[] bytes = new byte[size];
            Array.Copy(Bytes, bytes, Math.Min(Index, size));
            Bytes = bytes;
        }

        public int BytesRemaining()
        {
            return Bytes.Length - Index;
        }

        /// <summary>
        /// Waits for the next packet's size.
        /// </summary>
        public void Reset()
        {
            Bytes = new byte[HEADER_SIZE];
            Index = 0;
        }
    }
}
