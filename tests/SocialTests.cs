/*
 * Tests chat commands, trading and guilds between two players on the hub, each on its own
 * connection. Named registers a player, then sets its username and gold on the server account
 * before Play, so that the name and funds are in place when the player enters. Line waits for a
 * chat packet carrying exactly the given text and skips every other chat, so unrelated lines do
 * not break a wait.
 */
using System.Linq;
using System.Threading.Tasks;
using FensaLia.Darza.Networking;
using FensaLia.Data;
using JalbeVia.Structures;
using WelleMex.Packets;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Game.GameServer;
using WelleMex.Packets.Game.Universal;
using WelleMex.Structures;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Chat, trade and guilds between two players on the game server stand-in's hub.
    /// </summary>
    [Collection(ClientStatics.Name)]
    public class SocialTests : IClassFixture<StandIns>
    {
        private const short Warrior = 0x0200, Potion = 0x1110;
        private readonly StandIns _standIns;

        public SocialTests(StandIns standIns)
        {
            _standIns = standIns;
            // TestPlayer.Data is static and is set from this class's fixture before any player
            // enters.
            TestPlayer.Data = standIns.State.Assets.Data;
        }

        /// <summary>
        /// A player with that name and the gold of a guild playing a warrior on the hub; the
        /// second one through its own connection.
        /// </summary>
        private async Task<TestPlayer> Named(string name, bool second = false)
        {
            var player = await TestPlayer.Enter(_standIns, $"{name}@example.org", second);
            // The account is edited before Play; the gold is set to GuildCost so that founding a
            // guild leaves exactly 0.
            var account = _standIns.State.Accounts.FindByToken(player.AccessToken);
            account.Username = name;
            account.Gold = Server.Game.GameServer.GuildCost;
            await player.Play(Warrior);
            return player;
        }

        private static void Say(TestPlayer player, string text) => player.Send(new GmChat { Text = text });

        private static Task<GmChats> Line(TestPlayer player, string text) => player.Next<GmChats>(a => a.Chats.Any(c => c.Text == text));

        [Fact]
        public async Task ALineReachesTheMapAndTpEmotesAndLockDoTheirPart()
        {
            using var ann = await Named("Ann");
            using var bob = await Named("Bob", true);

            Say(ann, "hello all");
            // OwnerId is the sender's object id, as seen by the other player.
            Assert.Equal(ann.Map.PlayerId, (await Line(bob, "hello all")).Chats[0].OwnerId);

            bob.Send(new GmMove { Position = new JalbeVia.Geometry.GamePoint(2.5f, 3.5f), History = new JalbeVia.Geometry.GamePoint[0] });
            // The first player waits until it sees the new position, so /tp targets the moved
            // spot.
            await ann.Until(() => ann.Stat<JalbeVia.Geometry.GamePoint>(bob.Map.PlayerId, StatsType.Position).X == 2.5f);
            // A lowercase name finds the player, and the teleport comes back as a GmGoto to that
            // X.
            Say(ann, "/tp bob");
            Assert.Equal(2.5f, (await ann.Next<GmGoto>()).Position.X);

            Say(ann, "/wave");
            var emote = await bob.Next<GmPlayEffect>();
            Assert.Equal((ParticleEffects.Emote, 0x1121), (emote.Effect, emote.OnObject));

            Say(ann, "/lock Bob");
            // This line is said after /lock and awaited, so the lock has been handled before the
            // API is queried, provided chat is handled in order.
            Say(ann, "done");
            await Line(ann, "done");
            Assert.Contains((long)_standIns.State.Accounts.FindByToken(bob.AccessToken).Id, (await Api.AuthAsync(ann.AccessToken)).Data.LockedPlayers);
        }

        [Fact]
        public async Task TwoPlayersTradeAnItemAndACancelEndsATradeOnBothSides()
        {
            using var cid = await Named("Cid");
            using var dee = await Named("Dee", true);
            lock (_standIns.Game.Lock)
                _standIns.Game.GiveItem(_standIns.Game.Sessions.Single(a => a.Player?.Id == cid.Map.PlayerId), new Item(Potion));

            // A request followed by the reverse request starts the trade, and each side is then
            // sent the other's name and items.
            Say(cid, "/trade dee");
            Assert.Equal("Cid", (await dee.Next<GmTradeRequest>()).From);
            Say(dee, "/trade Cid");
            Assert.Equal("Dee", (await cid.Next<GmTradeStart>()).OtherName);
            Assert.Equal(Potion, (await dee.Next<GmTradeStart>()).OtherItems[0].Type);

            cid.Send(new GmTradeChanged { Selected = 1, Status = TradeStatus.Changed });
            Assert.Equal(1, (await dee.Next<GmTradeChanged>()).Selected);
            // Both players accept, then both confirm; each step waits until both sides have seen
            // the other's status.
            foreach (var status in new[] { TradeStatus.Accepted, TradeStatus.Confirmed })
            {
                dee.Send(new GmTradeChanged { Selected = 1, Status = status });
                cid.Send(new GmTradeChanged { Selected = 0, Status = status });
                await dee.Next<GmTradeChanged>(a => a.Status == status);
                await cid.Next<GmTradeChanged>(a => a.Status == status);
            }

            await cid.Next<GmTradeFinished>();
            await dee.Until(() => dee.Own<Item>(StatsType.Inventory4).Type == Potion);
            // The potion has moved from one Inventory4 to the other.
            await cid.Until(() => cid.Own<Item>(StatsType.Inventory4).IsBlank);

            Say(dee, "/trade Cid");
            Say(cid, "/trade Dee");
            await dee.Next<GmTradeStart>();
            // Sending GmTradeFinished from the client ends the open trade, and the other side is
            // told Canceled.
            cid.Send(new GmTradeFinished { Status = TradeStatus.Finished });
            Assert.Equal(TradeStatus.Canceled, (await dee.Next<GmTradeFinished>()).Status);
        }

        [Fact]
        public async Task AGuildIsFoundedJoinedOnInviteChattedInLeftAndKeptOnRename()
        {
            using var eve = await Named("Eve");
            using var fay = await Named("Fay", true);

            eve.Send(new GmActivateObject { ObjectId = eve.Find("CreateGuild"), Value = "Knights" });
            // The founder gets rank 4, and the full GuildCost is spent.
            await eve.Until(() => eve.Own<string>(StatsType.Guild) == "Knights" && eve.Own<byte>(StatsType.GuildRank) == 4);
            Assert.Equal(0, eve.Own<int>(StatsType.Gold));

            Say(eve, "/invite Fay");
            // The invite arrives as a chat line made of "/i", the inviter's name and the guild's
            // name.
            await Line(fay, "/iEve Knights");
            Say(fay, "/join Knights");
            await fay.Until(() => fay.Own<string>(StatsType.Guild) == "Knights");
            // GuildInfoAsync takes no token argument and uses the static Prefs.access_token, so
            // this sets whose guild is asked about.
            Prefs.access_token = eve.AccessToken;
            Assert.Equal(2, (await Api.GuildInfoAsync()).Data.Members.Count);

            Say(fay, "/g hi all");
            // Guild chat reaches the other member prefixed with "/g" and the sender's name.
            await Line(eve, "/gFay hi all");
            Say(fay, "/leave");
            await fay.Until(() => fay.Own<string>(StatsType.Guild) == "");

            eve.Send(new GmActivateObject { ObjectId = eve.Find("ChangeName"), Value = "Ivy" });
            await eve.Until(() => eve.Own<string>(StatsType.Name) == "Ivy");
            // After the rename, the one remaining member is listed under the new name.
            Assert.Equal("Ivy", (await Api.GuildInfoAsync()).Data.Members.Single().Name);
        }

        [Fact]
        public async Task JoinWithoutInviteATakenGuildNameAndUnknownPlayersOrCommandsAreRefused()
        {
            using var gus = await Named("Gus");
            using var hal = await Named("Hal", true);

            gus.Send(new GmActivateObject { ObjectId = gus.Find("CreateGuild"), Value = "Wolves" });
            await gus.Until(() => gus.Own<string>(StatsType.Guild) == "Wolves");
            // The lowercase copy is refused, so guild names are compared without case.
            hal.Send(new GmActivateObject { ObjectId = hal.Find("CreateGuild"), Value = "wolves" });
            await Line(hal, "The guild name wolves is taken.");
            Say(hal, "/join Wolves");
            await Line(hal, "You have no invite to Wolves.");

            Say(hal, "/tp Nobody");
            await Line(hal, "No player named Nobody here.");
            Say(hal, "/dance");
            // Replies from the server rather than a player carry OwnerId -1.
            Assert.Equal(-1, (await Line(hal, "Unknown command /dance.")).Chats[0].OwnerId);
            // None of the refused actions cost any gold.
            Assert.Equal(Server.Game.GameServer.GuildCost, hal.Own<int>(StatsType.Gold));
        }
    }
}
