/*
 * Base for every web-server packet. Subclasses name their type, and the base turns that into the
 * id byte, frames outgoing data with a length prefix, and maps an incoming id back to a subclass
 * through a table built by reflection.
 */
using JalbeVia.Networking;
using JalbeVia.Tools;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Collections.Generic;

namespace WelleMex.Packets.WebServer
{
    public abstract class WbPacket : Packet
    {
        /// <summary>
        /// Built lazily once per thread by creating every subclass in this assembly and reading its
        /// Id. ToDictionary throws if two subclasses share an id, and each subclass needs a public
        /// parameterless constructor.
        /// </summary>
        private static readonly ThreadLocal<Dictionary<byte, Type>> _packetTypes = new ThreadLocal<Dictionary<byte, Type>>(() =>
        {
            Type pType = typeof(WbPacket);
            return pType.Assembly.GetTypes()
                .Where(a => a.IsSubclassOf(pType))
                .ToDictionary(a => ((WbPacket)Activator.CreateInstance(a)).Id);
        });

        public abstract WbPacketType Type { get; }

        public override byte Id => (byte)Type;

        public override byte[] GetData()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                ByteWriter w = new ByteWriter(stream);
                // A four-byte zero reserves room for the length, which is patched below once the
                // body size is known. For example, a 10-byte body gives a 15-byte array with
                // prefix 11, counting the id but not the prefix.
                w.Write(0);
                w.Write(Id);
                this.Write(w);

                byte[] ret = stream.ToArray();
                // BitConverter produces the bytes in the machine's byte order.
                byte[] lenBytes = BitConverter.GetBytes(ret.Length - 4);

                ret[0] = lenBytes[0];
                ret[1] = lenBytes[1];
                ret[2] = lenBytes[2];
                ret[3] = lenBytes[3];

                return ret;
            }
        }

        public static WbPacket Parse(byte[] data)
        {
            using (MemoryStream stream = new MemoryStream(data))
            {
                ByteReader r = new ByteReader(stream);
                // Parse expects data that starts at the id byte, without the length prefix; an
                // unknown id makes the dictionary lookup throw KeyNotFoundException.
                byte id = r.ReadByte();
                WbPacket packet = (WbPacket)Activator.CreateInstance(_packetTypes.Value[id]);
                packet.Read(r);
                r.Dispose();
                return packet;
            }
        }
    }
}
