// Stand-in for the game server (stubs/Server), not the real one: the account's title and name,
// and what a new player object shows of the account besides its character (title, glory, loot
// boost, the day's daily gold, the essence found on its map).
using System;
using System.Collections.Generic;
using System.Linq;
using JalbeVia.Data;
using JalbeVia.Structures;
using WelleMex.Packets;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Game.GameServer;

namespace Server.Game
{
    public partial class GameServer
    {
        /// <summary>
        /// The player object each session was last given the account's stats on.
        /// </summary>
        private readonly Dictionary<Session, int> _shownPlayers = new Dictionary<Session, int>();

        /// <summary>
        /// TitleType -1 takes the title off; another must be unlocked. GmSetTitleAck and the
        /// Title stat.
        /// </summary>
        [Handles(GmPacketType.SetTitle)]
        private void SetTitle(Session session, GmSetTitle set)
        {
            var account = session.Account;
            if (set.TitleType != -1 && !account.TitlesUnlocked.Contains(set.TitleType))
            {
                session.Send(new GmSetTitleAck { Error = "You have not unlocked that title." });
                return;
            }

            account.Title = set.TitleType;
            session.Player?.Set(StatsType.Title, account.Title);
            session.Send(new GmSetTitleAck { Error = "", TitleType = account.Title });
        }

        /// <summary>
        /// Value is the new name of the account and its characters; an empty one or one another
        /// account has is refused.
        /// </summary>
        [Activates("ChangeName")]
        private void ChangeName(Session session, MapObject obj, GmActivateObject activate)
        {
            var name = activate.Value.Trim();
            var old = session.Account.Username;
            if (!State.Accounts.Rename(session.Account, name))
            {
                Tell(session, name.Length == 0 ? "Choose a name." : $"The name {name} is taken.", GameColor.ErrorRed);
                return;
            }

            State.Guilds.Rename(old, name);

            UpdatePlayer(session);
            Tell(session, $"You are now called {name}.", GameColor.SuccessGreen);
        }

        /// <summary>
        /// Each new player object gets the account's title, the character's glory and the loot
        /// boost left; its client gets the day's daily gold and discovers the essence of the map.
        /// </summary>
        [Ticks]
        private void ShowAccount(GameMap map, long now)
        {
            foreach (var gone in _shownPlayers.Keys.Where(a => !Sessions.Contains(a)).ToList())
                _shownPlayers.Remove(gone);

            foreach (var session in map.Players.Where(a => a.Player != null && a.Started).ToList())
            {
                if (_shownPlayers.TryGetValue(session, out var id) && id == session.Player.Id)
                    continue;
                _shownPlayers[session] = session.Player.Id;

                var account = session.Account;
                if (account.Title != -1)
                    session.Player.Set(StatsType.Title, account.Title);
                session.Player.Set(StatsType.Glory, session.Character?.Glory ?? 0);
                if (LootBoostLeft(account) > 0)
                    session.Player.Set(StatsType.LootBoost, LootBoostLeft(account));
                SendDailyGold(session);

                if (Enum.TryParse<EssenceType>(map.Definition.Attribute("essence")?.Value, out var essence) && account.DiscoveredEssences.Add(essence))
                    session.Send(new GmDiscoverEssence { EssenceType = essence });
            }
        }
    }
}
