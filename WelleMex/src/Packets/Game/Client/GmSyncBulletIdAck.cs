/*
 * An internal class with no members, deriving only from object.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.Client
{
    internal class GmSyncBulletIdAck
    {
    }
}
