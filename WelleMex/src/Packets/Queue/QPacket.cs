/*
 * Base of the queue packets. It works like GmPacket, but the id comes from QPacketType and the
 * lookup covers only QPacket subclasses. GetData emits a four-byte length, the id byte and the
 * body. Parse starts at the id byte and dispatches to the matching subclass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using JalbeVia.Networking;
using JalbeVia.Tools;

namespace WelleMex.Packets.Queue
{
    public abstract class QPacket : Packet
    {
        /// <summary>
        /// The id-to-type map is built lazily per thread by creating one instance of every QPacket
        /// subclass in the assembly. Duplicate ids throw while the map is built.
        /// </summary>
        static readonly ThreadLocal<Dictionary<byte, Type>> _packetTypes = new ThreadLocal<Dictionary<byte, Type>>(() =>
        {
            Type type = typeof (QPacket);
            return type.Assembly.GetTypes().Where(a => a.IsSubclassOf(type)).ToDictionary(a => ((QPacket) Activator.CreateInstance(a)).Id, a => a);
        });

        public abstract QPacketType Type { get; }

        public override byte Id { get { return (byte)Type; } }
        public virtual bool Ack { get { return false; } }

        public override byte[] GetData()
        {
            using (MemoryStream dataStream = new MemoryStream())
            {
                //Int32 length of whole packet, byte packetID, XXXXpacketData

                ByteWriter writer = new ByteWriter(dataStream);
                {
                    // A placeholder Int32 is written first and later overwritten with the real
                    // length.
                    writer.Write((Int32)0);
                    writer.Write((byte)Id);
                    Write(writer);
                }

                byte[] arr = dataStream.ToArray();
                // The length excludes the four prefix bytes themselves. An empty body gives a
                // 5-byte array and a stored length of 1.
                byte[] data = BitConverter.GetBytes(arr.Length - 4);
                arr[0] = data[0];
                arr[1] = data[1];
                arr[2] = data[2];
                arr[3] = data[3];
                return arr;
            }
        }

        public static QPacket Parse(byte[] data)
        {
            using (MemoryStream stream = new MemoryStream(data))
            {
                ByteReader reader = new ByteReader(stream);
                byte tb = reader.ReadByte();
                // Unknown ids throw KeyNotFoundException from the dictionary lookup.
                QPacket packet = (QPacket) Activator.CreateInstance(_packetTypes.Value[tb]);
                packet.Read(reader);
                reader.Dispose();
                return packet;
            }
        }
    }
}
