/*
 * Client packet that sends the slot byte and then the position; unlike MovePacket, it writes Y
 * without negating it.
 */
using FensaLia.Networking.Packets.Utils;
using Microsoft.Xna.Framework;

namespace FensaLia.Networking.Packets.Clients
{
    public class UseItemPacket : Packet
    {
        public byte slotId;
        public Vector2 position;

        public override PacketType Type { get { return PacketType.USEITEM; } }

        public override void Write(PacketWriter w)
        {
            w.Write(slotId);
            w.Write(position);
        }
    }
}
