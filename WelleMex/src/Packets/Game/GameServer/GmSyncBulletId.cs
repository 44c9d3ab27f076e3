/*
 * An empty internal class with no fields, packet type or serialization.
 */
namespace WelleMex.Packets.Game.GameServer
{
    class GmSyncBulletId
    {
    }
}
