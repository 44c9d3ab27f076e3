/*
 * Server entry whose host is written as a string with a 32-bit length prefix, and whose name and
 * region use 8-bit prefixes. Time is not serialized; the reader constructor sets it to 0.
 */
using JalbeVia.Structures;
using JalbeVia.Tools;

namespace WelleMex.Structures {
    public struct ServerInfo {
        public string Host { get; set; }
        public string ServerName { get; set; }
        public string Region { get; set; }

        public int Time { get; set; }

        public ServerInfo(ByteReader r) {
            Host = r.ReadString32();
            ServerName = r.ReadString8();
            Region = r.ReadString8();
            Time = 0;
        }

        public void Write(ByteWriter w) {
            w.WriteString32(Host);
            w.WriteString8(ServerName);
            w.WriteString8(Region);
        }
    }
}
