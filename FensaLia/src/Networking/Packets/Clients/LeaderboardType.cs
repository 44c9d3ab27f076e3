/*
 * Byte-backed leaderboard span: AllTime is zero, Month is one, Week is two.
 */
namespace FensaLia.Networking.Packets.Clients
{
    public enum LeaderboardType : byte
    {
        AllTime,
        Month,
        Week
    }
}
