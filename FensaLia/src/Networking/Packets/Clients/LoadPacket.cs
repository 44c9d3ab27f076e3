/*
 * Client packet whose only payload is charId, written as an int under the LOAD type.
 */
using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    public class LoadPacket : Packet
    {
        public int charId;

        public override PacketType Type { get { return PacketType.LOAD; } }

        public override void Write(PacketWriter w)
        {
            w.Write(charId);
        }
    }
}
