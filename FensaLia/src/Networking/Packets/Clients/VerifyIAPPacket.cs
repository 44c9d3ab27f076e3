/*
 * Client packet that always writes a bool false first and the data string after it, under the
 * VERIFYIAP type.
 */
using FensaLia.Networking.Packets.Utils;
using System;
using System.Security.Cryptography;

namespace FensaLia.Networking.Packets.Clients
{
    public class VerifyIAPPacket : Packet
    {
        public string data;

        public override PacketType Type { get { return PacketType.VERIFYIAP; } }

        public override void Write(PacketWriter w)
        {
            w.Write(false);
            
            w.Write(data);
        }
    }
}
