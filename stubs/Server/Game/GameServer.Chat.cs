// Stand-in for the game server (stubs/Server), not the real one: chat lines and the chat
// commands the client sends (/tp, /teleport, /lock, /unlock, emotes; /trade in
// GameServer.Trade.cs, /invite, /join, /leave, /g in GameServer.Guild.cs).
using WelleMex.Packets;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Game.GameServer;
using WelleMex.Structures;
using JalbeVia.Structures;

namespace Server.Game
{
    public partial class GameServer
    {
        /// <summary>
        /// A line reaches every client on the speaker's map under the speaker's object. A "/"
        /// followed by a word is a command, as the client's own chat box reads it.
        /// </summary>
        [Handles(GmPacketType.Chat)]
        private void Chat(Session session, GmChat chat)
        {
            var text = chat.Text?.Trim();
            if (session.Player == null || string.IsNullOrEmpty(text))
                return;

            if (text.Length > 1 && text[0] == '/' && text[1] != ' ')
            {
                var words = text.Substring(1).Split(' ', 2);
                Command(session, words[0].ToLowerInvariant(), words.Length > 1 ? words[1].Trim() : "");
                return;
            }

            SendToMap(session.Map, new GmChats { Chats = new[] { new ChatItem { Color = GameColor.White, OwnerId = session.Player.Id, Text = text, Icon = "" } } });
        }

        private void Command(Session session, string command, string args)
        {
            switch (command)
            {
                case "tp":
                case "teleport":
                    Teleport(session, args);
                    break;
                case "lock":
                case "unlock":
                    LockPlayer(session, args, command == "lock");
                    break;
                case "trade":
                    TradeCommand(session, args);
                    break;
                case "invite":
                    Invite(session, args);
                    break;
                case "join":
                    Join(session, args);
                    break;
                case "leave":
                    LeaveGuild(session);
                    break;
                case "g":
                    GuildChat(session, args);
                    break;
                default:
                    if (Data.EmoteCommands.TryGetValue(command, out var emote))
                        SendToMap(session.Map, new GmPlayEffect { Effect = ParticleEffects.Emote, OnObject = emote.Type, Position = session.Player.Position });
                    else
                        Tell(session, $"Unknown command /{command}.", GameColor.ErrorRed);
                    break;
            }
        }

        /// <summary>
        /// The player of that name on the session's map, or the object of that id there; null,
        /// with a line to the session, when there is none.
        /// </summary>
        private MapObject Target(Session session, string nameOrId)
        {
            var target = Named(nameOrId, session.Map)?.Player;
            if (target == null && int.TryParse(nameOrId, out var id))
                session.Map.Objects.TryGetValue(id, out target);
            if (target == null)
                Tell(session, $"No player named {nameOrId} here.", GameColor.ErrorRed);
            return target;
        }

        /// <summary>
        /// FindPlayer for a name typed after a command: none for an empty one, which players
        /// without a name have.
        /// </summary>
        private Session Named(string name, GameMap map = null) => name.Length == 0 ? null : FindPlayer(name, map);

        /// <summary>
        /// Moves the sender onto the player (or object) named; the client is told with GmGoto.
        /// </summary>
        private void Teleport(Session session, string nameOrId)
        {
            var target = Target(session, nameOrId);
            if (target == null || target == session.Player)
                return;
            session.Player.Position = target.Position;
            session.Send(new GmGoto { Position = target.Position });
        }

        /// <summary>
        /// The client locks and unlocks players by itself and tells the server, which keeps them
        /// on the account for the next /account/auth.
        /// </summary>
        private void LockPlayer(Session session, string name, bool locked)
        {
            var target = Named(name);
            if (target == null)
            {
                Tell(session, $"No player named {name}.", GameColor.ErrorRed);
                return;
            }

            if (locked)
                session.Account.LockedPlayers.Add(target.Account.Id);
            else
                session.Account.LockedPlayers.Remove(target.Account.Id);
        }
    }
}
