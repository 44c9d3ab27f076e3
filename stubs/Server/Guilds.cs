// Stand-in for the game's web API / queue server (stubs/Server), not the real one: the guilds it
// keeps in memory for /guild/info, /guild/setrank and /guild/kick.
using System;
using System.Collections.Generic;
using System.Linq;
using WelleMex.Structures.Guilds;

namespace Server
{
    /// <summary>
    /// Guilds by name and by member (player) name, guarded by one lock. Guilds are founded in game,
    /// so Create, AddMember and Leave are for the game server's stand-in; the web routes read and change
    /// them. A refused change returns null with the message the client shows.
    /// </summary>
    public class Guilds
    {
        private readonly object _lock = new object();
        private readonly Dictionary<string, GuildInfo> _byName = new Dictionary<string, GuildInfo>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, GuildInfo> _byMember = new Dictionary<string, GuildInfo>(StringComparer.OrdinalIgnoreCase);

        public const string NotInGuild = "You are not in a guild.";

        /// <summary>
        /// Founds a guild with the player as its founder; false when the name is taken or the
        /// player already has a guild.
        /// </summary>
        public bool Create(string name, string founder)
        {
            lock (_lock)
            {
                if (string.IsNullOrWhiteSpace(name) || _byName.ContainsKey(name) || _byMember.ContainsKey(founder))
                    return false;
                var guild = new GuildInfo { Name = name, CreationDate = DateTime.UtcNow, Members = new List<GuildMemberInfo>() };
                _byName[name] = guild;
                AddMemberLocked(guild, founder, GuildRank.Founder);
                return true;
            }
        }

        /// <summary>
        /// Adds a player without a guild to a guild at the lowest rank.
        /// </summary>
        public bool AddMember(string guildName, string player)
        {
            lock (_lock)
            {
                if (!_byName.TryGetValue(guildName, out var guild) || _byMember.ContainsKey(player))
                    return false;
                AddMemberLocked(guild, player, GuildRank.Recruit);
                return true;
            }
        }

        /// <summary>
        /// Takes the player out of their guild; a guild left without members is gone and its
        /// name free again. False when the player has no guild.
        /// </summary>
        public bool Leave(string player)
        {
            lock (_lock)
            {
                if (string.IsNullOrEmpty(player) || !_byMember.Remove(player, out var guild))
                    return false;
                guild.Members.RemoveAll(a => IsNamed(a, player));
                if (guild.Members.Count == 0)
                    _byName.Remove(guild.Name);
                return true;
            }
        }

        /// <summary>
        /// A renamed player keeps their guild and rank under the new name.
        /// </summary>
        public void Rename(string player, string name)
        {
            lock (_lock)
            {
                if (string.IsNullOrEmpty(player) || !_byMember.Remove(player, out var guild))
                    return;
                Member(guild, player).Name = name;
                _byMember[name] = guild;
            }
        }

        /// <summary>
        /// The name of the player's guild and their rank there, or null when they have none.
        /// </summary>
        public string GuildOf(string player, out GuildRank rank)
        {
            lock (_lock)
            {
                rank = GuildRank.Recruit;
                if (string.IsNullOrEmpty(player) || !_byMember.TryGetValue(player, out var guild))
                    return null;
                rank = Member(guild, player).Rank;
                return guild.Name;
            }
        }

        public GuildInfo Info(string player, out string error)
        {
            lock (_lock)
            {
                error = null;
                if (string.IsNullOrEmpty(player) || !_byMember.TryGetValue(player, out var guild))
                {
                    error = NotInGuild;
                    return null;
                }

                return Copy(guild);
            }
        }

        /// <summary>
        /// An officer or above may give a lower member any rank below their own; nobody can be
        /// made founder.
        /// </summary>
        public GuildInfo SetRank(string player, string target, int newRank, out string error)
        {
            lock (_lock)
            {
                if (!FindPair(player, target, out var guild, out var self, out var member, out error))
                    return null;

                if (newRank < 0 || newRank > byte.MaxValue || !GuildUtils.GuildRankExists((byte)newRank) || newRank == (int)GuildRank.Founder)
                    error = "That rank does not exist.";
                else if (self.Rank < GuildRank.Officer || member.Rank >= self.Rank)
                    error = $"You cannot change the rank of {member.Name}.";
                else if ((GuildRank)newRank >= self.Rank)
                    error = "You can only give ranks below your own.";

                if (error != null)
                    return null;

                member.Rank = (GuildRank)newRank;
                return Copy(guild);
            }
        }

        /// <summary>
        /// An officer or above may remove a member of lower rank.
        /// </summary>
        public GuildInfo Kick(string player, string target, out string error)
        {
            lock (_lock)
            {
                if (!FindPair(player, target, out var guild, out var self, out var member, out error))
                    return null;

                if (self.Rank < GuildRank.Officer || member.Rank >= self.Rank)
                {
                    error = $"You cannot kick {member.Name}.";
                    return null;
                }

                guild.Members.Remove(member);
                _byMember.Remove(member.Name);
                return Copy(guild);
            }
        }

        private bool FindPair(string player, string target, out GuildInfo guild, out GuildMemberInfo self,
            out GuildMemberInfo member, out string error)
        {
            self = null;
            member = null;
            error = null;
            if (string.IsNullOrEmpty(player) || !_byMember.TryGetValue(player, out guild))
            {
                guild = null;
                error = NotInGuild;
                return false;
            }

            self = Member(guild, player);
            member = guild.Members.FirstOrDefault(a => IsNamed(a, target));
            if (member == null)
                error = $"{target} is not in your guild.";
            else if (member == self)
                error = "You cannot do that to yourself.";
            return error == null;
        }

        private static bool IsNamed(GuildMemberInfo member, string player) => string.Equals(member.Name, player, StringComparison.OrdinalIgnoreCase);

        private static GuildMemberInfo Member(GuildInfo guild, string player) => guild.Members.First(a => IsNamed(a, player));

        private void AddMemberLocked(GuildInfo guild, string player, GuildRank rank)
        {
            var now = DateTime.UtcNow;
            guild.Members.Add(new GuildMemberInfo
            {
                Name = player,
                Rank = rank,
                JoinDate = now,
                LastOnline = now,
                ServerName = "",
                Skin = -1,
                Mask1 = -1,
                Mask2 = -1
            });
            _byMember[player] = guild;
        }

        /// <summary>
        /// A snapshot, so the answer is written outside the lock.
        /// </summary>
        private static GuildInfo Copy(GuildInfo guild)
        {
            return new GuildInfo
            {
                Name = guild.Name,
                CreationDate = guild.CreationDate,
                Members = guild.Members.Select(a => new GuildMemberInfo
                {
                    Name = a.Name,
                    Rank = a.Rank,
                    JoinDate = a.JoinDate,
                    LastOnline = a.LastOnline,
                    ServerName = a.ServerName,
                    Online = a.Online,
                    Skin = a.Skin,
                    Mask1 = a.Mask1,
                    Mask2 = a.Mask2
                }).ToList()
            };
        }
    }
}
