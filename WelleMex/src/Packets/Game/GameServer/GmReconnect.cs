/*
 * Carries a reconnect target: Host written as a String32, then Port as a varint. Read takes them
 * in that order, so both fields are always present.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmReconnect : GmPacket
    {
        public string Host;
        public int Port;
        public override GmPacketType Type => GmPacketType.Reconnect;

        public override void Write(ByteWriter w)
        {
            w.WriteString32(Host);
            w.WriteVarint(Port);
        }

        public override void Read(ByteReader r)
        {
            Host = r.ReadString32();
            Port = r.ReadVarint();
        }
    }
}
