/*
 * Client packet carrying Game Center identity data: the id, the url and the timestamp, then the
 * signature and the salt. Each byte array is written after its length as an int, so its end is
 * known. Both arrays must be set before Write is called.
 */
using FensaLia.Main;
using FensaLia.Networking.Packets.Utils;
using System;

namespace FensaLia.Networking.Packets.Clients
{
    public class GameCenterRequestPacket : Packet
    {
        public string gcId;
        public string url;
        public ulong timestamp;
        public byte[] signature;
        public byte[] salt;
        

        public override PacketType Type { get { return PacketType.GCREQ; } }

        public override void Write(PacketWriter w)
        {
            w.Write(gcId);
            w.Write(url);
            w.Write(timestamp);

            w.Write(signature.Length);
            w.Write(signature);

            w.Write(salt.Length);
            w.Write(salt);
        }
    }
}
