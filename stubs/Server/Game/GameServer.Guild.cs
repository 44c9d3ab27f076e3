// Stand-in for the game server (stubs/Server), not the real one: guilds in game (CreateGuild,
// /invite, /join, /leave, /g) on the web API stand-in's State.Guilds, which /guild/info,
// /guild/setrank and /guild/kick (the GuildList object's menu) read and change.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using JalbeVia.Structures;
using WelleMex.Packets;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Game.GameServer;
using WelleMex.Structures.Guilds;

namespace Server.Game
{
    public partial class GameServer
    {
        /// <summary>
        /// The price in gold CreateGuildMenu shows.
        /// </summary>
        public const int GuildCost = 1000;

        /// <summary>
        /// CreateGuildMenu's rule: letters only, at most 10.
        /// </summary>
        private static readonly Regex GuildNamePattern = new Regex(@"\A[A-Za-z]{1,10}\z");

        private static readonly GameColor GuildColor = new GameColor(128, 255, 128);

        /// <summary>
        /// Open invites: account id and the guild's name in lower case.
        /// </summary>
        private readonly HashSet<(int Account, string Guild)> _guildInvites = new HashSet<(int, string)>();

        private string GuildOf(Session session, out GuildRank rank) => State.Guilds.GuildOf(session.Account.Username, out rank);

        /// <summary>
        /// CreateGuildMenu sends the name as the activation's value: a named player without a
        /// guild founds it for GuildCost gold.
        /// </summary>
        [Activates("CreateGuild")]
        private void CreateGuild(Session session, MapObject obj, GmActivateObject activate)
        {
            var name = activate.Value ?? "";
            string error = null;
            if (session.Account.Username.Length == 0)
                error = "Choose a name first.";
            else if (!GuildNamePattern.IsMatch(name))
                error = "Invalid guild name.";
            else if (session.Account.Gold < GuildCost)
                error = "Not enough gold.";
            else if (!State.Guilds.Create(name, session.Account.Username))
                error = GuildOf(session, out _) != null ? "You are already in a guild." : $"The guild name {name} is taken.";

            if (error != null)
            {
                Tell(session, error, GameColor.ErrorRed);
                return;
            }

            session.Account.Gold -= GuildCost;
            session.Player.Set(StatsType.Gold, session.Account.Gold);
            Tell(session, $"You founded {name}.", GameColor.SuccessGreen);
        }

        /// <summary>
        /// /invite name: an officer or above asks a player without a guild, who gets the
        /// client's invite line "/i&lt;inviter&gt; &lt;guild&gt;" and answers with /join.
        /// </summary>
        private void Invite(Session session, string name)
        {
            var guild = GuildOf(session, out var rank);
            var target = Named(name);
            string error = null;
            if (guild == null)
                error = Guilds.NotInGuild;
            else if (rank < GuildRank.Officer)
                error = "Only officers and above can invite.";
            else if (target == null)
                error = $"No player named {name}.";
            else if (GuildOf(target, out _) != null)
                error = $"{name} is already in a guild.";

            if (error != null)
            {
                Tell(session, error, GameColor.ErrorRed);
                return;
            }

            _guildInvites.Add((target.Account.Id, guild.ToLowerInvariant()));
            Tell(target, $"/i{session.Account.Username} {guild}", GuildColor);
            Tell(session, $"You invited {target.Account.Username} to {guild}.", GuildColor);
        }

        /// <summary>
        /// /join guild: joins a guild the player was invited to, at the lowest rank.
        /// </summary>
        private void Join(Session session, string guild)
        {
            if (!_guildInvites.Remove((session.Account.Id, guild.ToLowerInvariant())))
                Tell(session, $"You have no invite to {guild}.", GameColor.ErrorRed);
            else if (!State.Guilds.AddMember(guild, session.Account.Username))
                Tell(session, $"You cannot join {guild}.", GameColor.ErrorRed);
            else
                Tell(session, $"You joined {guild}.", GuildColor);
        }

        private void LeaveGuild(Session session)
        {
            var guild = GuildOf(session, out _);
            if (guild == null || !State.Guilds.Leave(session.Account.Username))
                Tell(session, Guilds.NotInGuild, GameColor.ErrorRed);
            else
                Tell(session, $"You left {guild}.", GuildColor);
        }

        /// <summary>
        /// /g text: to every member in game, as the client's guild line "/g&lt;from&gt; &lt;text&gt;".
        /// </summary>
        private void GuildChat(Session session, string text)
        {
            var guild = GuildOf(session, out _);
            if (guild == null)
            {
                Tell(session, Guilds.NotInGuild, GameColor.ErrorRed);
                return;
            }

            foreach (var member in Sessions.Where(a => a.Account != null && GuildOf(a, out _) == guild).ToList())
                Tell(member, $"/g{session.Account.Username} {text}", GuildColor);
        }

        /// <summary>
        /// Players' Guild and GuildRank stats follow State.Guilds, so what the game and the web
        /// routes (rank, kick) change shows.
        /// </summary>
        [Ticks]
        private void GuildStats(GameMap map, long nowMs)
        {
            foreach (var session in PlayersOn(map).ToList())
            {
                session.Player.Set(StatsType.Guild, GuildOf(session, out var rank) ?? "");
                session.Player.Set(StatsType.GuildRank, (byte)rank);
            }
        }
    }
}
