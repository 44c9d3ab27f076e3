using JalbeVia.Tools;

namespace JalbeVia.Networking
{
    /// <summary>
    /// Base of every packet: an id byte, a body written and read in the same field order, and
    /// GetData giving the bytes that go on the wire.
    /// </summary>
    public abstract class Packet
    {
        public abstract byte Id { get; }

        public abstract byte[] GetData();

        public abstract void Write(ByteWriter w);

        public abstract void Read(ByteReader r);
    }
}
