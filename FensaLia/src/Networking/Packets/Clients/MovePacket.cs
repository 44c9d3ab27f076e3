/*
 * Client movement report: the position, then the int time.
 */
using FensaLia.Networking.Packets.Utils;
using Microsoft.Xna.Framework;

namespace FensaLia.Networking.Packets.Clients
{
    public class MovePacket : Packet
    {
        public Vector2 position;
        public int time;

        public override PacketType Type { get { return PacketType.MOVE; } }

        public override void Write(PacketWriter w)
        {
            // Y is negated before sending, so (4, 10) goes out as (4, -10).
            w.Write(new Vector2(position.X, -position.Y));
            w.Write(time);
        }
    }
}
