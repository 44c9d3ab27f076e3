/*
 * Client packet that reports a hit under the PROJHIT type: the projectile id, then the object id,
 * both written as ints.
 */
using FensaLia.Main.Src;
using FensaLia.Networking.Packets.Utils;
using Microsoft.Xna.Framework;

namespace FensaLia.Networking.Packets.Clients
{
    public class HitPacket : Packet
    {
        public int projId;
        public int objId;

        public override PacketType Type { get { return PacketType.PROJHIT; } }

        public override void Write(PacketWriter w)
        {
            w.Write(projId);
            w.Write(objId);
        }
    }
}
