/*
 * Drives the game server through the client's static Client and a TestPlayer: purchases, titles,
 * renames, essences, daily gold, the loot shrine, graves and attainment rewards. Each test enters
 * a player and plays a warrior. Where balances matter, it sets the account's gold on the server
 * session under the game's lock. It then sends packets and waits either for a matching reply or
 * for the player's stats to change. Reply listeners are registered before the triggering packet is
 * sent, so a fast reply cannot slip past them.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FensaLia.Darza.Networking;
using JalbeVia.Data;
using JalbeVia.Geometry;
using JalbeVia.Structures;
using WelleMex.Packets;
using WelleMex.Packets.Game;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Game.GameServer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Shops, titles and names, essences, attainments, daily gold, the loot shrine and graves on
    /// the game server stand-in, through the client's own Client.
    /// </summary>
    [Collection(ClientStatics.Name)]
    public class ShopTests : IClassFixture<StandIns>
    {
        /// <summary>
        /// Type codes that the tests compare against shop stats, inventory slots and server
        /// replies.
        /// </summary>
        private const short Warrior = 0x0200, Potion = 0x1110, TitleItem = 0x1120, Emote = 0x1121, Charm = 0x1122;
        private readonly StandIns _standIns;

        public ShopTests(StandIns standIns)
        {
            _standIns = standIns;
            // TestPlayer.Data is static, so each test class sets it from the fixture before any
            // player enters.
            TestPlayer.Data = standIns.State.Assets.Data;
        }

        /// <summary>
        /// The next packet of that type the client's Client gets from now on.
        /// </summary>
        private static Task<T> Listen<T>(GmPacketType type) where T : GmPacket
        {
            // With RunContinuationsAsynchronously, the awaiting test does not resume on the
            // client's packet-handling thread inside TrySetResult.
            var got = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The handler stays registered after the first packet; TrySetResult turns any later
            // packet of that type into a no-op for this source instead of an exception.
            Client.AddHandler(type, p => got.TrySetResult((T)p));
            // A reply that never arrives fails the test with a TimeoutException after 10 seconds
            // instead of hanging.
            return got.Task.WaitAsync(TimeSpan.FromSeconds(10));
        }

        private async Task<(TestPlayer Player, Server.Game.Session Session)> Playing(string email, int gold = 0)
        {
            var player = await TestPlayer.Enter(_standIns, email);
            await player.Play(Warrior);
            // Sessions and accounts are read and changed under Game.Lock, the lock that every test
            // here takes before touching server state.
            lock (_standIns.Game.Lock)
            {
                // The session is found by matching the player id that the map packet gave the
                // client.
                var session = _standIns.Game.Sessions.Single(a => a.Player?.Id == player.Map.PlayerId);
                // Gold is set after Play, so each test starts from a balance it chose.
                session.Account.Gold = gold;
                return (player, session);
            }
        }

        private static void Buy(TestPlayer player, int shop, string value) => player.Send(new GmActivateObject { ObjectId = shop, Value = value });

        /// <summary>
        /// The shop that sells for that currency (its cost stat).
        /// </summary>
        private static int Shop(TestPlayer player, StatsType cost) => player.FindOr("BuyableItem", a => a.Stats.ContainsKey(cost));

        [Fact]
        public async Task ShopItemsEmotesAndTitlesAreBoughtForTheirPrice()
        {
            var (player, _) = await Playing("buyer@example.org", 200);
            using var _1 = player;
            // The loop waits until the shop object is in the client's view; a result of 0 means it
            // is not there yet.
            await player.Until(() => Shop(player, StatsType.CostRealm) != 0);
            var shop = Shop(player, StatsType.CostRealm);
            // The shop sells the potion for 20.
            Assert.Equal((Potion, 20), (player.Stat<short>(shop, StatsType.ItemSet), player.Stat<int>(shop, StatsType.CostRealm)));

            Buy(player, shop, "Gold|Health Potion");
            // 200 - 20 = 180, and the potion lands in Inventory4.
            await player.Until(() => player.Own<Item>(StatsType.Inventory4).Type == Potion && player.Own<int>(StatsType.Gold) == 180);

            // Both listeners exist before the purchase is sent, because the ack and the emote list
            // can arrive in either order.
            var ack = Listen<GmBuyItemAck>(GmPacketType.BuyItemAck);
            var emotes = Listen<GmUpdateEmotes>(GmPacketType.UpdateEmotes);
            player.Send(new GmBuyItem { ItemType = Emote });
            Assert.Equal(Emote, (await ack).ItemType);
            Assert.Equal(new[] { Emote }, (await emotes).Emotes);

            var titles = Listen<GmUpdateTitlesUnlocked>(GmPacketType.UpdateTitlesUnlocked);
            player.Send(new GmBuyItem { ItemType = TitleItem });
            Assert.Equal(new short[] { 1 }, (await titles).TitlesUnlocked);
            // 180 falls to 30, so the emote and the title cost 150 together.
            await player.Until(() => player.Own<int>(StatsType.Gold) == 30);
        }

        [Fact]
        public async Task ShortFundsAndOwnedItemsAreRefused()
        {
            // 60 gold is enough for the emote but too little for the title.
            var (player, session) = await Playing("poor@example.org", 60);
            using var _1 = player;
            await player.Until(() => Shop(player, StatsType.CostPlatinum) != 0);

            // Each shop attempt must be refused with a red chat line, whether the shop's cost type
            // and the currency named in the value differ or the funds fall short.
            foreach (var (cost, value) in new[] { (StatsType.CostRealm, "Glory|Health Potion"), (StatsType.CostFame, "Glory|Health Potion"), (StatsType.CostPlatinum, "Platinum|Health Potion") })
            {
                // Next is started before Buy, so the error line cannot arrive before anyone is
                // waiting for it.
                var chat = player.Next<GmChats>();
                Buy(player, Shop(player, cost), value);
                Assert.Equal(GameColor.ErrorRed, (await chat).Chats.Single().Color);
            }

            var ack = Listen<GmBuyItemAck>(GmPacketType.BuyItemAck);
            // The title is refused for lack of funds, the first emote succeeds, and a second emote
            // is refused because it is already owned.
            player.Send(new GmBuyItem { ItemType = TitleItem });
            Assert.False((await ack).Success);
            ack = Listen<GmBuyItemAck>(GmPacketType.BuyItemAck);
            player.Send(new GmBuyItem { ItemType = Emote });
            Assert.True((await ack).Success);
            ack = Listen<GmBuyItemAck>(GmPacketType.BuyItemAck);
            player.Send(new GmBuyItem { ItemType = Emote });
            Assert.False((await ack).Success);

            // No refused purchase delivered an item, and gold ends at 10: only the emote, at 50,
            // was charged. Together with the 150 above, this puts the title at 100.
            Assert.True(player.Own<Item>(StatsType.Inventory4).IsBlank);
            lock (_standIns.Game.Lock)
                Assert.Equal(10, session.Account.Gold);
        }

        [Fact]
        public async Task TitlesAreSetOnceUnlockedAndNamesChangeUnlessEmptyOrTaken()
        {
            var (player, session) = await Playing("titled@example.org", 100);
            using (player)
            {
                var ack = Listen<GmSetTitleAck>(GmPacketType.SetTitleAck);
                player.Send(new GmSetTitle { TitleType = 1 });
                // Setting a title before it is unlocked is refused.
                Assert.False((await ack).Success);

                // The purchase is not awaited; the SetTitle that follows succeeds only if the
                // server handles the two packets in the order they were sent.
                player.Send(new GmBuyItem { ItemType = TitleItem });
                ack = Listen<GmSetTitleAck>(GmPacketType.SetTitleAck);
                player.Send(new GmSetTitle { TitleType = 1 });
                Assert.Equal(1, (await ack).TitleType);
                await player.Until(() => player.Objects[player.Map.PlayerId].Stats.TryGetValue(StatsType.Title, out var t) && (short)t == 1);

                player.Send(new GmActivateObject { ObjectId = player.Find("ChangeName"), Value = "Alice" });
                await player.Until(() => player.Own<string>(StatsType.Name) == "Alice");
                // The rename reaches the web API account as well as the in-game name stat.
                Assert.Equal("Alice", (await Api.AuthAsync(player.AccessToken)).Data.Username);
            }

            // The first player's connection has been disposed by now, but its new name stays on
            // the account.
            using var other = await TestPlayer.Enter(_standIns, "other@example.org", second: true);
            await other.Play(Warrior);
            // A lowercase copy of the taken name is refused, so the name check ignores case; a
            // blank name is refused as well.
            foreach (var name in new[] { "alice", " " })
            {
                other.Send(new GmActivateObject { ObjectId = other.Find("ChangeName"), Value = name });
                Assert.Equal(GameColor.ErrorRed, (await other.Next<GmChats>()).Chats.Single().Color);
            }
        }

        [Fact]
        public async Task EssencesComeFiveAtAuthAreEquippedExchangedForAnItemAndDropped()
        {
            var (player, session) = await Playing("essence@example.org");
            using var _1 = player;
            // Auth data lists five essence slots.
            Assert.Equal(5, (await Api.AuthAsync(player.AccessToken)).Data.Essences.Length);

            var update = Listen<GmUpdateEssences>(GmPacketType.UpdateEssences);
            player.Send(new GmEditEssence { Index = 0, EssenceType = EssenceType.Mushroom_Forest });
            var essences = (await update).Essences;
            Assert.Equal(5, essences.Length);
            Assert.Equal(EssenceType.Mushroom_Forest, essences[0].EssenceType);

            lock (_standIns.Game.Lock)
                session.Account.Essences[0].Amount = 2;
            var resp = Listen<GmExchangeEssenceResp>(GmPacketType.ExchangeEssenceResp);
            update = Listen<GmUpdateEssences>(GmPacketType.UpdateEssences);
            player.Send(new GmExchangeEssence { Index = 0, ItemType = Charm });
            Assert.True((await resp).Success);
            // The exchange takes one essence, 2 -> 1, and puts the charm into Inventory4.
            Assert.Equal(1, (await update).Essences[0].Amount);
            await player.Until(() => player.Own<Item>(StatsType.Inventory4).Type == Charm);

            resp = Listen<GmExchangeEssenceResp>(GmPacketType.ExchangeEssenceResp);
            update = Listen<GmUpdateEssences>(GmPacketType.UpdateEssences);
            player.Send(new GmExchangeEssence { Index = 0, ItemType = Charm });
            // The second exchange fails, yet an update still comes and the amount stays at 1.
            Assert.False((await resp).Success);
            Assert.Equal(1, (await update).Essences[0].Amount);

            update = Listen<GmUpdateEssences>(GmPacketType.UpdateEssences);
            player.Send(new GmEditEssence { Index = 0, Drop = true });
            // Dropping clears the slot's type.
            Assert.Equal(EssenceType.None, (await update).Essences[0].EssenceType);
        }

        [Fact]
        public async Task DailyGoldComesFirstAndItsRewardsTheShrineAndGravesAddToAttainments()
        {
            var player = await TestPlayer.Enter(_standIns, "daily@example.org");
            using var _1 = player;
            // The listener is set before Play because the daily gold packet arrives while the
            // player enters; a listener set afterwards could miss it.
            var daily = Listen<GmDailyGold>(GmPacketType.DailyGold);
            await player.Play(Warrior);
            // The first stage of the first class in DailyData1 is already completed on entry.
            Assert.True((await daily).DailyGoldSaveData.DailyData1.ClassSaveData[0].StageSaveData[0].Completed);
            Server.Game.Session session;
            lock (_standIns.Game.Lock)
                session = _standIns.Game.Sessions.Single(a => a.Player?.Id == player.Map.PlayerId);

            async Task<bool> Claim(short type, bool isDaily)
            {
                var result = Listen<GmClaimAttainmentRewardResult>(GmPacketType.ClaimAttainmentRewardResult);
                player.Send(new GmClaimAttainmentReward { AttainmentType = type, IsDailyGold = isDaily });
                return (await result).Success;
            }

            // The daily reward can be claimed once: the second claim is refused, and gold goes
            // from 0 to 100.
            Assert.True(await Claim(-1, true));
            Assert.False(await Claim(-1, true));
            await player.Until(() => player.Own<int>(StatsType.Gold) == 100);

            var dailyUpdate = Listen<GmUpdateDailyGold>(GmPacketType.UpdateDailyGold);
            // Using the shrine with "gold" completes the first stage of DailyData2, costs 15 (100
            // -> 85) and raises LootBoost.
            player.Send(new GmActivateObject { ObjectId = player.Find("LootShrine"), Value = "gold" });
            Assert.True((await dailyUpdate).DailyGold.DailyData2.ClassSaveData[0].StageSaveData[0].Completed);
            await player.Until(() => player.Own<int>(StatsType.Gold) == 85 && player.Own<short>(StatsType.LootBoost) > 0);

            var grave = player.Find("Grave");
            var chat = player.Next<GmChats>();
            player.Send(new GmActivateObject { ObjectId = grave, Value = "glory" });
            // With no glory, the grave refuses with a red line, and attainment 1 cannot be claimed
            // yet.
            Assert.Equal(GameColor.ErrorRed, (await chat).Chats.Single().Color);
            Assert.False(await Claim(1, false));

            lock (_standIns.Game.Lock)
                session.Character.Glory = 6;
            var progress = Listen<GmUpdateAttainmentSaveData>(GmPacketType.UpdateAttainmentSaveData);
            player.Send(new GmActivateObject { ObjectId = grave, Value = "glory" });
            Assert.True((await progress).Data.Completed);
            Assert.True(await Claim(1, false));
            // Glory is spent down to 0, and the reward adds 50 gold: 85 -> 135.
            await player.Until(() => player.Own<int>(StatsType.Glory) == 0 && player.Own<int>(StatsType.Gold) == 135);
        }

        [Fact]
        public async Task AKillGivesGloryTheMapsEssenceFoundThereAndAttainmentProgress()
        {
            var (player, _) = await Playing("slayer@example.org");
            using var _1 = player;
            var found = Listen<GmDiscoverEssence>(GmPacketType.DiscoverEssence);
            await player.Portal("Field");
            // Entering the map reports the essence found there.
            Assert.Equal(EssenceType.Mushroom_Forest, (await found).EssenceType);
            player.Send(new GmEditEssence { Index = 0, EssenceType = EssenceType.Mushroom_Forest });

            var progress = Listen<GmUpdateAttainmentSaveData>(GmPacketType.UpdateAttainmentSaveData);
            var enemy = player.Find("Enemy");
            // At most 19 bullets are fired; the loop stops early once the enemy leaves the
            // client's object list.
            for (ushort bullet = 1; player.Objects.ContainsKey(enemy) && bullet < 20; bullet++)
            {
                player.Send(new GmShoot { Position = player.Own<GamePoint>(StatsType.Position), BulletId = bullet });
                player.Send(new GmHit { ProjectileId = bullet, ObjectId = enemy, PlayerProj = true });
                // The pause gives the server's updates time to remove the killed enemy before the
                // next check.
                await Task.Delay(20);
            }

            // One kill records an amount of 1 in attainment progress.
            Assert.Equal(1, (await progress).Data.ClassSaveData[0].StageSaveData[0].Amount);
            await player.Until(() => player.Own<int>(StatsType.Glory) == 40);
            // The kill adds 1 to the essence equipped in slot 0 on the account.
            Assert.Equal(1, (await Api.AuthAsync(player.AccessToken)).Data.Essences[0].Amount);
        }
    }
}
