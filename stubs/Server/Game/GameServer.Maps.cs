// Stand-in for the game server (stubs/Server), not the real one: being on a map: tiles, moving,
// pings, activating objects, portals and escape.
using System.Linq;
using WelleMex.Packets;
using WelleMex.Packets.Game;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Game.GameServer;

namespace Server.Game
{
    public partial class GameServer
    {
        /// <summary>
        /// The client has built the map: its tiles go out now, the first update (0) with the
        /// next tick.
        /// </summary>
        [Handles(GmPacketType.StartUpdate)]
        private void StartUpdate(Session session, GmStartUpdate start)
        {
            if (session.Map == null || session.Started)
                return;
            session.Send(new GmTiles { Tiles = session.Map.Tiles });
            session.Started = true;
        }

        [Handles(GmPacketType.CheckPing)]
        private void CheckPing(Session session, GmCheckPing ping)
        {
            session.Send(new GmCheckPingAck());
        }

        /// <summary>
        /// The client says where its player is; the others on the map see it as the Position
        /// stat. Moves sent before the client built the current map are from the map it left.
        /// </summary>
        [Handles(GmPacketType.Move)]
        private void Move(Session session, GmMove move)
        {
            if (session.Player != null && session.Started)
                session.Player.Position = move.Position;
        }

        /// <summary>
        /// Back to the hub with the character being played.
        /// </summary>
        [Handles(GmPacketType.Escape)]
        private void Escape(Session session, GmEscape escape)
        {
            if (session.Character != null && !session.Character.Dead)
                SwitchMap(session, SharedMap(HubMapName));
        }

        /// <summary>
        /// Runs what the object's data Class does ([Activates]) when the object is on the
        /// client's map and its player is alive.
        /// </summary>
        [Handles(GmPacketType.ActivateObject)]
        private void ActivateObject(Session session, GmActivateObject activate)
        {
            if (session.Player == null || !session.Map.Objects.TryGetValue(activate.ObjectId, out var obj))
                return;
            if (_activators.TryGetValue(obj.Data.Class, out var activator))
                activator.Invoke(this, new object[] { session, obj, activate });
        }

        /// <summary>
        /// Enter: to the shared map its Maps.xml "to" attribute names.
        /// </summary>
        [Activates("Portal")]
        private void Portal(Session session, MapObject portal, GmActivateObject activate)
        {
            var to = portal.Attribute("to");
            if (to != null && session.Character != null)
                SwitchMap(session, SharedMap(to));
        }
    }
}
