/*
 * Client packet for a shot: the angle as a double, then time and bulletId as ints, in that order.
 */
using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    public class ShootPacket : Packet
    {
        public double angle;
        public int time;
        public int bulletId;

        public override PacketType Type { get { return PacketType.SHOOT; } }

        public override void Write(PacketWriter w)
        {
            w.Write(angle);
            w.Write(time);
            w.Write(bulletId);
        }
    }
}
