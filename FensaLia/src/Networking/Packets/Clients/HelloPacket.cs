/*
 * Client packet that writes five strings in a fixed order: uuid, auth, version, dataVersion and
 * platform; the receiving side must read them in that same order.
 */
using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    public class HelloPacket : Packet
    {
        public string uuid;
        public string auth;
        public string version;
        public string dataVersion;
        public string platform;
        

        public override PacketType Type { get { return PacketType.HELLO; } }

        public override void Write(PacketWriter w)
        {
            w.Write(uuid);
            w.Write(auth);
            w.Write(version);
            w.Write(dataVersion);
            w.Write(platform);
        }
    }
}
