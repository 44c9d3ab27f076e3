/*
 * Named, versioned byte payload; copying the struct shares the same Data array.
 */
using System;

namespace FensaLia.Networking.Packets.Servers
{
    public struct UpdatedImage
    {
        public string Name;
        public int Version;
        public byte[] Data;
    }
}
