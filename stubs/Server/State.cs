// Stand-in for the game's web API / queue server (stubs/Server), not the real one: everything it
// keeps, in memory only.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using JalbeVia.Data.Attainments;
using JalbeVia.Data.Entities;
using WelleMex.Structures;

namespace Server
{
    /// <summary>
    /// The stand-ins' shared state: accounts, guilds, the store catalogue, the served assets, the
    /// game server list and the queue's join tokens. A restart forgets every account, so a client
    /// that kept an access token is refused at /account/auth and asked to log in again.
    /// </summary>
    public class State
    {
        /// <summary>
        /// The client version the stand-ins serve, as the client sends it to /checkversion.
        /// </summary>
        public const string GameVersion = "5.0.0";

        /// <summary>
        /// Every stand-in listens on this machine only.
        /// </summary>
        public const string Host = "127.0.0.1";

        public readonly int WebPort;
        public readonly AssetStore Assets;
        public readonly Accounts Accounts;
        public readonly Guilds Guilds = new Guilds();
        public readonly Billing Billing;
        public readonly RsaKey Key;
        public readonly QueueTokens QueueTokens = new QueueTokens();
        public readonly ConcurrentQueue<(string Exception, string Report)> CrashReports = new ConcurrentQueue<(string, string)>();

        /// <summary>
        /// The game servers the list offers: this machine's, on the game port the client connects
        /// to after the queue (6410).
        /// </summary>
        public readonly List<ServerInfo> Servers = new List<ServerInfo>
        {
            new ServerInfo { Host = Host, ServerName = "Local", Region = "Loopback" }
        };

        public State(int webPort, string assetsDirectory, string keyPath)
        {
            WebPort = webPort;
            Assets = AssetStore.Load(assetsDirectory);
            Billing = Billing.Load(Path.Combine(assetsDirectory, "Products.json"));
            Key = RsaKey.Load(keyPath);

            // A new account has the first playable character of the data unlocked.
            var starting = Assets.Data.CharactersTypes.Values.OfType<CharacterData>()
                .Where(a => !a.NotPlayable).Select(a => a.Type).OrderBy(a => a).Take(1);
            Accounts = new Accounts(starting);
            var attainments = XElement.Load(Path.Combine(assetsDirectory, "Attainments.xml"));
            Accounts.Attainments = attainments.Elements("Attainment").Select(Attainment.Parse).ToArray();
            Accounts.DailyGold = attainments.Element("DailyGold").Elements("Attainment").Select(Attainment.Parse).ToArray();
        }

        public string WebUrl => $"http://{Host}:{WebPort}";

        public bool IsKnownServer(string name) => Servers.Any(a => a.ServerName == name);
    }
}
