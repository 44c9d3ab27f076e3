/*
 * Client acknowledgement that sends UpdateId and then Time, both as ints, under the UPDATEACK
 * type.
 */
using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    public class UpdateAckPacket : Packet
    {
        public int UpdateId;
        public int Time;

        public override PacketType Type { get { return PacketType.UPDATEACK; } }

        public override void Write(PacketWriter w)
        {
            w.Write(UpdateId);
            w.Write(Time);
        }
    }
}
