/*
 * Client request for a leaderboard; the LeaderboardType is sent as one byte, so its values must
 * fit in 0 to 255.
 */
using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    public class GetLeaderboardPacket : Packet
    {
        public LeaderboardType type;

        public override PacketType Type { get { return PacketType.GETLEADERBOARD; } }

        public override void Write(PacketWriter w)
        {
            w.Write((byte)type);
        }
    }
}
