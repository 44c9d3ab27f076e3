/*
 * Starts the web API, the queue server and the game server in-process on loopback, then checks the
 * client's Api and Queue against them: accounts, version and asset checks, the server list, guild
 * info, purchases, the desktop store and the queue handshake. Each test class gets one shared
 * StandIns fixture. All classes in the ClientStatics collection run one after another, because
 * they share the client's static Api, Queue, Client and Prefs. Tests that point Api at an
 * unreachable address restore it in a finally block, so later tests still reach the web API.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Desktop;
using FensaLia;
using FensaLia.Darza.Crypto;
using FensaLia.Darza.Networking;
using FensaLia.Data;
using Server;
using WelleMex.Packets;
using WelleMex.Packets.Queue;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the web API, queue and game server stand-ins on this machine and points the client's
    /// Api at them, as the desktop start's server setting does.
    /// </summary>
    public sealed class StandIns : IDisposable
    {
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        public readonly State State;
        public readonly Server.Game.GameServer Game;

        public StandIns()
        {
            // Port 0 lets the OS choose a free port; the listener is stopped again so that the web
            // API can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var webPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var dir = AppContext.BaseDirectory;
            // State gets the web port, the asset folder and the private key; the matching public
            // key is given to the client's CryptoProvider below.
            State = new State(webPort, Path.Combine(dir, "Assets"), Path.Combine(dir, "Keys", "standin-private.pem"));
            new WebApi(State).Start(_stop.Token);
            // The queue listens on the client's own Queue.Port, accepts only server names that
            // State.IsKnownServer allows, and issues tokens into State.QueueTokens, where the
            // queue test redeems them.
            new QueueServer(Queue.Port, TimeSpan.FromMilliseconds(200), State.IsKnownServer, State.QueueTokens).Start(_stop.Token);
            Game = new Server.Game.GameServer(State, Path.Combine(dir, "Assets"));
            Game.Start(_stop.Token);

            // Api.CreateRest is called after every change of Api.Url in these tests, including the
            // restores in finally blocks.
            Api.Url = State.WebUrl;
            Api.CreateRest();
            CryptoProvider.Instance = new CryptoProvider(new RSA(File.ReadAllText(Path.Combine(dir, "Keys", "standin-public.pem"))));
        }

        /// <summary>
        /// Cancelling the shared token stops all three servers started with it.
        /// </summary>
        public void Dispose() => _stop.Cancel();
    }

    [Collection(ClientStatics.Name)]
    public class StandInTests : IClassFixture<StandIns>
    {
        private readonly StandIns _standIns;

        public StandInTests(StandIns standIns)
        {
            _standIns = standIns;
        }

        private static async Task<string> LoggedIn(string email)
        {
            // Each email may register only once, so every test uses its own address.
            Assert.True((await Api.RegisterAsync(email, "password123")).Success);
            var login = await Api.LoginAsync(email, "password123");
            Assert.True(login.Success);
            return login.Value;
        }

        [Fact]
        public async Task AccountRegistersLogsInAndRefusesWrongPassword()
        {
            var token = await LoggedIn("ada@example.org");

            // A second registration with the same email is refused with a message.
            var again = await Api.RegisterAsync("ada@example.org", "password123");
            Assert.False(again.Success);
            Assert.False(string.IsNullOrEmpty(again.ErrorMessage));
            Assert.False((await Api.RegisterAsync("not an email", "password123")).Success);
            Assert.False((await Api.LoginAsync("ada@example.org", "wrong-password")).Success);
            Assert.False((await Api.LoginAsync("nobody@example.org", "password123")).Success);

            var auth = await Api.AuthAsync(token);
            Assert.True(auth.Success);
            Assert.False((await Api.AuthAsync("made-up-token")).Success);

            var url = Api.Url;
            // Nothing listens on port 1, so the request fails; finally restores the real URL for
            // the tests that follow.
            Api.Url = "http://127.0.0.1:1";
            Api.CreateRest();
            try
            {
                Assert.False((await Api.AuthAsync(token)).Success);
            }
            finally
            {
                Api.Url = url;
                Api.CreateRest();
            }
        }

        [Fact]
        public async Task VersionCheckMovesTheClientToThisMachineAndAssetsAreOffered()
        {
            var moved = new TaskCompletionSource<bool>();
            // The callback reports success, and the check moves Api.Url and Queue.Ip to this
            // machine.
            await Api.CheckVersionAsync(ok => moved.SetResult(ok));

            Assert.True(await moved.Task);
            Assert.Equal(_standIns.State.WebUrl, Api.Url);
            Assert.Equal("127.0.0.1", Queue.Ip);

            // Versions 0 and 0 make an update of XMLs or assets due.
            var check = await Api.CheckAssetVersionAsync(0, 0);
            Assert.True(check.UpdateXmls || check.UpdateAssets);
            Assert.Equal(State.GameVersion, check.GameVersion);
        }

        [Fact]
        public async Task ServerListNamesThisMachine()
        {
            var list = await Api.ServerListAsync();

            var server = Assert.Single(list.Servers);
            Assert.Equal("127.0.0.1", server.Host);
        }

        [Fact]
        public async Task GuildInfoOfAPlayerWithoutGuildIsRefusedWithItsReason()
        {
            // GuildInfoAsync reads the static Prefs.access_token, so the token is set there.
            Prefs.access_token = await LoggedIn("grace@example.org");

            var info = await Api.GuildInfoAsync();

            Assert.False(info.Success);
            Assert.Contains("guild", info.ErrorMessage);
        }

        [Fact]
        public async Task PurchasesAnswerUnpaid()
        {
            var token = await LoggedIn("linus@example.org");
            var products = await Api.GetSteamProductsAsync();
            Assert.NotEmpty(products.Products);

            // Both purchase paths answer unpaid.
            var init = await Api.InitSteamPurchaseAsync("76561198000000000", token, ulong.Parse(products.Products[0].Id));
            Assert.False(init.Success);
            Assert.False(await Api.BuyPackageAsync(token, 1));
        }

        /// <summary>
        /// Needs a display, as the desktop start's test does: the broker listens to the window.
        /// </summary>
        [Fact]
        public async Task DesktopStoreListsTheWebApisDesktopProductsAndNullWhenUnreachable()
        {
            using var game = new DesktopGame();
            var broker = new DesktopBroker(game);
            // Continuations run asynchronously, so the test does not resume inside the broker's
            // callback.
            var listed = new TaskCompletionSource<IProduct[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            broker.GetProducts(products => listed.SetResult(products));

            var products = await listed.Task.WaitAsync(TimeSpan.FromSeconds(10));
            // The products must match the web API's steam list in both ids and order.
            Assert.Equal(_standIns.State.Billing.Products("steam").Products.Select(a => a.Id), products.Select(a => a.Id));
            Assert.All(products, a => Assert.IsType<SteamProduct>(a));
            Assert.Equal("$4.99", products[0].CostString);
            Assert.Equal(new byte[] { 1, 1, 0 }, products.Select(a => a.Currency));

            var url = Api.Url;
            Api.Url = "http://127.0.0.1:1";
            Api.CreateRest();
            var failed = new TaskCompletionSource<IProduct[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            // With the web API unreachable, the callback receives null; the wait is longer than in
            // the successful case.
            broker.GetProducts(a => failed.SetResult(a));
            try
            {
                Assert.Null(await failed.Task.WaitAsync(TimeSpan.FromSeconds(40)));
            }
            finally
            {
                Api.Url = url;
                Api.CreateRest();
            }
        }

        [Fact]
        public async Task QueueTellsThePositionThenLetsThePlayerThrough()
        {
            var position = new TaskCompletionSource<int>(TaskCreationOptions.RunContinuationsAsynchronously);
            var joined = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            var connected = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Queue.Ip = "127.0.0.1";
            // Handlers are registered before Connect, so the first queue packets are not missed.
            Queue.AddHandler(QPacketType.Position, p => { position.TrySetResult(((QPosition)p).Position); return true; });
            Queue.AddHandler(QPacketType.Join, p => { joined.TrySetResult(((QJoin)p).QueueToken); return true; });

            Queue.Connect(ok => connected.TrySetResult(ok));
            Assert.True(await connected.Task.WaitAsync(TimeSpan.FromSeconds(10)));
            // "Local" is a name State.IsKnownServer accepts; the error test sends one it refuses.
            Queue.SendPacket(new QHello { GameServerName = "Local" });

            // The only client waiting is told position 1.
            Assert.Equal(1, await position.Task.WaitAsync(TimeSpan.FromSeconds(10)));
            var token = await joined.Task.WaitAsync(TimeSpan.FromSeconds(10));
            // The token from QJoin is redeemable for "Local" in the same QueueTokens that the
            // fixture gave the queue.
            Assert.True(_standIns.State.QueueTokens.Redeem(token, "Local"));
            // Disconnecting leaves the queue free for the other queue test.
            Queue.Disonnect(true);
        }

        [Fact]
        public async Task QueueAnswersAnUnknownServerWithAnError()
        {
            var error = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            var connected = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Queue.Ip = "127.0.0.1";
            Queue.AddHandler(QPacketType.Error, p => { error.TrySetResult(((QError)p).Message); return true; });

            Queue.Connect(ok => connected.TrySetResult(ok));
            Assert.True(await connected.Task.WaitAsync(TimeSpan.FromSeconds(10)));
            // An unknown server name gets a QError with a non-empty message.
            Queue.SendPacket(new QHello { GameServerName = "Elsewhere" });

            Assert.False(string.IsNullOrEmpty(await error.Task.WaitAsync(TimeSpan.FromSeconds(10))));
            Queue.Disonnect(true);
        }
    }
}
