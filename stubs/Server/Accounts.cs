// Stand-in for the game's web API / queue server (stubs/Server), not the real one: the accounts it
// keeps in memory for /account/register, login, auth, forgot and delete.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using JalbeVia.Data;
using JalbeVia.Data.Attainments;
using JalbeVia.Data.Attainments.SaveData;
using JalbeVia.Structures;
using WelleMex.Packets.WebServer;

namespace Server
{
    /// <summary>
    /// One registered account. The password is kept only as a salted PBKDF2 hash.
    /// </summary>
    public class Account
    {
        public int Id;
        public string Email;
        public byte[] Salt;
        public byte[] PasswordHash;
        /// <summary>
        /// Player name; empty until one is chosen in game, which the client shows as "Guest".
        /// </summary>
        public string Username = "";
        public int Gold;
        public int Platinum;
        public byte EssenceSlotCount = 1;
        public Essence[] Essences = Enumerable.Repeat(Essence.None, Accounts.EssenceSlots).ToArray();
        public HashSet<EssenceType> DiscoveredEssences = new HashSet<EssenceType>();
        public Dictionary<short, byte> EssenceRewardClaimCount = new Dictionary<short, byte>();
        public List<short> Emotes = new List<short>();
        public List<short> TitlesUnlocked = new List<short>();
        public short Title = -1;
        public Dictionary<short, AttainmentSaveData> AttainmentsSaveData = new Dictionary<short, AttainmentSaveData>();
        public List<short> UnlockedCharacters = new List<short>();
        public HashSet<int> PurchasedPackages = new HashSet<int>();
        /// <summary>
        /// Account ids of the players this one locked in game (/lock, /unlock).
        /// </summary>
        public HashSet<long> LockedPlayers = new HashSet<long>();
        public bool RecoveryRequested;
    }

    /// <summary>
    /// Accounts by email and by access token, guarded by one lock. Register and login hand out a
    /// new random access token; every token of an account stays valid until the account is
    /// deleted. The email and password rules are the register menu's own.
    /// </summary>
    public class Accounts
    {
        public const int MinPasswordLength = 8;
        /// <summary>
        /// Entries of the essence list: one per essence type a player can hold at once, which the
        /// client reads five of (World.UpdateEssence); its menus show the first three as slots.
        /// </summary>
        public const int EssenceSlots = 5;
        private const int HashIterations = 10000;

        private static readonly Regex EmailPattern = new Regex(
            @"\A(?:[A-Za-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[A-Za-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[A-Za-z0-9](?:[A-Za-z0-9-]*[A-Za-z0-9])?\.)+[A-Za-z0-9](?:[A-Za-z0-9-]*[A-Za-z0-9])?)\Z");

        private readonly object _lock = new object();
        private readonly Dictionary<string, Account> _byEmail = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Account> _byToken = new Dictionary<string, Account>(StringComparer.Ordinal);
        private readonly short[] _startingCharacters;
        private int _nextId = 1;

        /// <summary>
        /// The attainments every account has, and the easy, medium and hard daily ones.
        /// </summary>
        public Attainment[] Attainments = Array.Empty<Attainment>();
        public Attainment[] DailyGold = Array.Empty<Attainment>();

        /// <summary>
        /// startingCharacters are the character types a new account has unlocked.
        /// </summary>
        public Accounts(IEnumerable<short> startingCharacters)
        {
            _startingCharacters = startingCharacters.ToArray();
        }

        /// <summary>
        /// Creates the account and returns its first access token, or null with the message the
        /// register menu shows.
        /// </summary>
        public string Register(string email, string password, out string error)
        {
            error = CheckEmail(email) ?? CheckPassword(password);
            if (error != null)
                return null;

            var salt = RandomNumberGenerator.GetBytes(16);
            var hash = Hash(password, salt);

            lock (_lock)
            {
                if (_byEmail.ContainsKey(email))
                {
                    error = "An account with this email already exists";
                    return null;
                }

                var account = new Account
                {
                    Id = _nextId++,
                    Email = email,
                    Salt = salt,
                    PasswordHash = hash,
                    UnlockedCharacters = _startingCharacters.ToList()
                };
                _byEmail[email] = account;
                return NewToken(account);
            }
        }

        /// <summary>
        /// Returns a new access token when the password matches, or null with the message the
        /// login menu shows. An unknown email and a wrong password get the same message.
        /// </summary>
        public string Login(string email, string password, out Account account, out string error)
        {
            error = "Invalid email or password";
            lock (_lock)
            {
                if (!_byEmail.TryGetValue(email ?? "", out account))
                    return null;
            }

            if (!CryptographicOperations.FixedTimeEquals(Hash(password ?? "", account.Salt), account.PasswordHash))
            {
                account = null;
                return null;
            }

            error = null;
            lock (_lock)
                return NewToken(account);
        }

        public Account FindByToken(string token)
        {
            if (string.IsNullOrEmpty(token))
                return null;
            lock (_lock)
                return _byToken.TryGetValue(token, out var account) ? account : null;
        }

        /// <summary>
        /// Gives the account the player name unless it is empty or another account has it (in
        /// any case); false then.
        /// </summary>
        public bool Rename(Account account, string name)
        {
            lock (_lock)
            {
                if (string.IsNullOrWhiteSpace(name) || _byEmail.Values.Any(a => a != account && string.Equals(a.Username, name, StringComparison.OrdinalIgnoreCase)))
                    return false;
                account.Username = name;
                return true;
            }
        }

        /// <summary>
        /// Marks a recovery as asked for; no mail leaves this stand-in. False for an unknown email.
        /// </summary>
        public bool RequestRecovery(string email)
        {
            lock (_lock)
            {
                if (!_byEmail.TryGetValue(email ?? "", out var account))
                    return false;
                account.RecoveryRequested = true;
                return true;
            }
        }

        /// <summary>
        /// Removes the account of the token, with all its tokens. False for an unknown token.
        /// </summary>
        public bool Delete(string token)
        {
            lock (_lock)
            {
                if (string.IsNullOrEmpty(token) || !_byToken.TryGetValue(token, out var account))
                    return false;
                _byEmail.Remove(account.Email);
                foreach (var key in _byToken.Where(a => a.Value == account).Select(a => a.Key).ToList())
                    _byToken.Remove(key);
                return true;
            }
        }

        /// <summary>
        /// The account as /account/auth sends it; lists the client turns into sets and
        /// dictionaries are never null.
        /// </summary>
        public AuthInfo GetAuthInfo(Account account)
        {
            lock (_lock)
            {
                return new AuthInfo
                {
                    Email = account.Email,
                    Username = account.Username,
                    LockedPlayers = account.LockedPlayers.ToArray(),
                    MutedPlayers = Array.Empty<long>(),
                    Challenges = Array.Empty<ChallengeInfo>(),
                    UnlockedCharacters = account.UnlockedCharacters.ToArray(),
                    Essences = account.Essences.ToArray(),
                    EssenceSlotCount = account.EssenceSlotCount,
                    DiscoveredEssences = new HashSet<EssenceType>(account.DiscoveredEssences),
                    Packages = Array.Empty<PackageProduct>(),
                    PurchasedPackages = new HashSet<int>(account.PurchasedPackages),
                    Attainments = Attainments,
                    AttainmentsSaveData = Attainments.Select(a => account.AttainmentsSaveData.TryGetValue(a.Type, out var saved) ? saved : AttainmentSaveData.FromAttainment(a)).ToArray(),
                    Gold = account.Gold,
                    Platinum = account.Platinum,
                    Emotes = account.Emotes.ToList(),
                    TitlesUnlocked = account.TitlesUnlocked.ToList(),
                    EssenceRewardClaimCount = new Dictionary<short, byte>(account.EssenceRewardClaimCount)
                };
            }
        }

        public static string CheckEmail(string email)
        {
            if (string.IsNullOrEmpty(email) || !EmailPattern.IsMatch(email))
                return "Invalid email";
            return null;
        }

        public static string CheckPassword(string password)
        {
            if (string.IsNullOrEmpty(password) || password.Length < MinPasswordLength)
                return $"Password must have at least {MinPasswordLength} characters";
            return null;
        }

        private string NewToken(Account account)
        {
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();
            _byToken[token] = account;
            return token;
        }

        private static byte[] Hash(string password, byte[] salt)
        {
            return Rfc2898DeriveBytes.Pbkdf2(password, salt, HashIterations, HashAlgorithmName.SHA256, 32);
        }
    }
}
