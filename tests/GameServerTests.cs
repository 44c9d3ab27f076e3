/*
 * Runs whole game flows against the StandIns fixture, which the tests share, through TestPlayer. A
 * TestPlayer sends packets with Send. Packets arrive on a connection thread in Receive, which
 * updates Objects under a lock and then queues every packet. Next takes packets from that queue
 * and Until polls Objects, so a test waits for a packet or a state and not a fixed time. Helpers
 * such as Enter, Play and Portal chain these steps into register, log in, connect, create, load
 * and change map. The tests run serially in the ClientStatics collection because the first player
 * uses the static Client.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FensaLia.Darza.Networking;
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
    /// A player of the tests on the game server stand-in: the client's own Client (one at a
    /// time, it is static) or, for a second player, the client's ProgramConnection. It answers
    /// GmMapInfo as the world does (GmMapInfoAck, GmStartUpdate) and keeps the objects the
    /// updates describe, by id: type and last value of each stat.
    /// </summary>
    public sealed class TestPlayer : IDisposable
    {
        /// <summary>
        /// Each of these packet types gets the same _handler instance on the static Client. Dispose
        /// removes that same instance, so the handlers do not pile up from one test to the next.
        /// </summary>
        private static readonly GmPacketType[] Types =
        {
            GmPacketType.MapInfo, GmPacketType.Update, GmPacketType.NewProj, GmPacketType.Death, GmPacketType.CreateResp,
            GmPacketType.SwapAck, GmPacketType.UseItemAck, GmPacketType.Message, GmPacketType.Chats, GmPacketType.CheckPingAck,
            GmPacketType.Goto, GmPacketType.PlayEffect, GmPacketType.TradeRequest, GmPacketType.TradeStart, GmPacketType.TradeChanged, GmPacketType.TradeFinished
        };

        /// <summary>
        /// Null for the first player. Send and Dispose choose between the static Client and this
        /// connection by checking it.
        /// </summary>
        private readonly ProgramConnection<GmPacket> _second;
        private readonly Func<GmPacket, bool> _handler;
        /// <summary>
        /// Receive adds every packet here, MapInfo and Update included, after it has applied them.
        /// Next consumes from it, and a packet it skips is gone.
        /// </summary>
        private readonly BlockingCollection<GmPacket> _packets = new BlockingCollection<GmPacket>();
        /// <summary>
        /// Maps an object id to its type and the last value seen for each stat. The connection
        /// thread writes it and test code reads it, so every access locks on this dictionary.
        /// </summary>
        public readonly Dictionary<int, (short Type, Dictionary<StatsType, object> Stats)> Objects = new Dictionary<int, (short, Dictionary<StatsType, object>)>();
        public GmMapInfo Map;
        public string AccessToken;

        /// <summary>
        /// The game data the stand-in serves, for the objects' classes.
        /// </summary>
        public static JalbeVia.Data.GameData Data;

        private TestPlayer(bool second)
        {
            _handler = p => { Receive(p); return false; };
            // The second player connects straight to port 6410 on loopback.
            if (second)
                _second = new ProgramConnection<GmPacket>("127.0.0.1", 6410, 5000) { ParsePacket = GmPacket.Parse, HandlePacket = Receive };
            else
                foreach (var type in Types)
                    Client.AddHandler(type, _handler);
        }

        public static async Task<string> LoggedIn(string email)
        {
            // Registration must succeed, so each test uses its own email. The fixture, and so the
            // account store, lasts across the class. The login's Value is returned as the access
            // token.
            Assert.True((await Api.RegisterAsync(email, "password123")).Success);
            return (await Api.LoginAsync(email, "password123")).Value;
        }

        /// <summary>
        /// Connects and says GmHello with the tokens; a null queue token gets a fresh one.
        /// </summary>
        public static async Task<TestPlayer> Connect(StandIns standIns, string accessToken, string queueToken = null, bool second = false)
        {
            var player = new TestPlayer(second) { AccessToken = accessToken };
            var connected = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            if (second)
                player._second.Connect(ok => connected.TrySetResult(ok));
            else
                Client.Connect("127.0.0.1", ok => connected.TrySetResult(ok));
            Assert.True(await connected.Task.WaitAsync(TimeSpan.FromSeconds(10)));

            // A null queueToken is replaced by one that the fixture's state issues for "Local".
            player.Send(new GmHello
            {
                AccessToken = accessToken,
                LoadId = -1,
                QueueToken = queueToken ?? standIns.State.QueueTokens.Issue("Local"),
                Secret = "CLIENT_SECRET_PLACEHOLDER"
            });
            return player;
        }

        /// <summary>
        /// A new account's player on the select map, its player object there.
        /// </summary>
        public static async Task<TestPlayer> Enter(StandIns standIns, string email, bool second = false)
        {
            // By the time Next returns the GmMapInfo, Receive has already acknowledged it and sent
            // GmStartUpdate. The poll then waits for the update that adds the player's object.
            var player = await Connect(standIns, await LoggedIn(email), null, second);
            await player.Next<GmMapInfo>();
            await player.Until(() => player.Objects.ContainsKey(player.Map.PlayerId));
            return player;
        }

        public void Send(GmPacket packet)
        {
            if (_second != null)
                _second.Send(packet);
            else
                Client.SendPacket(packet);
        }

        /// <summary>
        /// Called on the connection's thread. Under the lock, a GmMapInfo clears Objects, because
        /// ids from the previous map no longer apply, and answers at once. A GmUpdate first drops
        /// removed ids and then applies stats in order. The packet is queued only after the lock is
        /// released, so a waiter on Next sees the state already applied.
        /// </summary>
        private void Receive(GmPacket packet)
        {
            lock (Objects)
            {
                if (packet is GmMapInfo info)
                {
                    Map = info;
                    Objects.Clear();
                    Send(new GmMapInfoAck());
                    Send(new GmStartUpdate());
                }
                else if (packet is GmUpdate update)
                {
                    foreach (var id in update.RemovedObjects)
                        Objects.Remove(id);
                    foreach (var stats in update.ObjectStats)
                    {
                        // NewObject replaces any entry with that id with an empty stat set. Stats
                        // for an id that has no entry are dropped by TryGetValue.
                        if (stats.NewObject)
                            Objects[stats.ObjectId] = (stats.Type, new Dictionary<StatsType, object>());
                        if (Objects.TryGetValue(stats.ObjectId, out var obj))
                            foreach (var stat in stats.Stats)
                                obj.Stats[stat.Type] = stat.Value;
                    }
                }
            }

            _packets.Add(packet);
        }

        /// <summary>
        /// The next packet of that class (and match), skipping others.
        /// </summary>
        public Task<T> Next<T>(Func<T, bool> match = null) where T : GmPacket
        {
            // TryTake blocks, so it runs on the thread pool. All takes share one ten-second
            // deadline. The remaining time is clamped at zero, because TryTake throws on a
            // negative TimeSpan other than infinite.
            return Task.Run(() =>
            {
                var end = DateTime.UtcNow.AddSeconds(10);
                while (_packets.TryTake(out var packet, end - DateTime.UtcNow > TimeSpan.Zero ? end - DateTime.UtcNow : TimeSpan.Zero))
                    if (packet is T t && (match == null || match(t)))
                        return t;
                throw new TimeoutException($"No {typeof(T).Name}.");
            });
        }

        public async Task Until(Func<bool> condition)
        {
            // Polls 200 times at 50 ms, about ten seconds in all. The condition runs under the
            // lock, and it may call Stat or FindOr, which take the same monitor again.
            for (var i = 0; i < 200; i++)
            {
                lock (Objects)
                    if (condition())
                        return;
                await Task.Delay(50);
            }

            throw new TimeoutException("Condition not met.");
        }

        public T Stat<T>(int id, StatsType type)
        {
            // Throws KeyNotFoundException if the id or stat is missing. The cast unboxes, so T
            // must be the stored type exactly: Stat<int> on a boxed short throws
            // InvalidCastException.
            lock (Objects)
                return (T)Objects[id].Stats[type];
        }

        public T Own<T>(StatsType type) => Stat<T>(Map.PlayerId, type);

        /// <summary>
        /// The id of the first object of the map with that data Class.
        /// </summary>
        public int Find(string className)
        {
            // First throws InvalidOperationException when no object matches. Which match counts as
            // first follows the dictionary's enumeration order.
            lock (Objects)
                return Objects.First(a => Data.Objects[a.Value.Type].Class == className).Key;
        }

        public int FindOr(string className, Func<(short Type, Dictionary<StatsType, object> Stats), bool> match)
        {
            // When nothing matches, FirstOrDefault yields a default pair whose Key is 0. Callers
            // therefore compare with 0.
            lock (Objects)
                return Objects.FirstOrDefault(a => Data.Objects[a.Value.Type].Class == className && match(a.Value)).Key;
        }

        public void Activate(int id) => Send(new GmActivateObject { ObjectId = id, Value = "" });

        /// <summary>
        /// Creates a character of the class and plays it: on the hub, its player there.
        /// </summary>
        public async Task<long> Play(short type)
        {
            // A negative CharacterId means refusal. The tests see -1 for a locked class or a full
            // account. After GmLoad, the player waits for the new map and its own object, as Enter
            // does.
            Send(new GmCreate { ObjectId = Find("CreateCharacter"), CharacterType = type });
            var id = (await Next<GmCreateResp>()).CharacterId;
            Assert.True(id >= 0);
            Send(new GmLoad { CharacterId = id });
            await Next<GmMapInfo>();
            await Until(() => Objects.ContainsKey(Map.PlayerId));
            return id;
        }

        /// <summary>
        /// Goes through the portal to the map; true when the first update there has id 0.
        /// </summary>
        public async Task<bool> Portal(string to)
        {
            Activate(Find("Portal"));
            // GmMapInfo packets for other maps are skipped. The next GmUpdate after the right one
            // must carry UpdateId 0.
            await Next<GmMapInfo>(a => a.Name == to);
            return (await Next<GmUpdate>()).UpdateId == 0;
        }

        public void Dispose()
        {
            if (_second != null)
            {
                // The callback is cleared first, so disconnecting on purpose does not run it.
                _second.OnDisconnect = null;
                _second.Disconnect();
                return;
            }

            // Removes the handlers before the disconnect, using the same delegate that was
            // registered.
            foreach (var type in Types)
                Client.RemoveHandler(type, _handler);
            Client.Disconnect("test", false);
        }
    }

    [Collection(ClientStatics.Name)]
    public class GameServerTests : IClassFixture<StandIns>
    {
        private const short Warrior = 0x0200, Archer = 0x0201;
        private readonly StandIns _standIns;

        /// <summary>
        /// xUnit builds this class anew for each test but passes the same fixture. So the static
        /// Data and RespawnMs are set again each time on shared objects.
        /// </summary>
        public GameServerTests(StandIns standIns)
        {
            _standIns = standIns;
            TestPlayer.Data = standIns.State.Assets.Data;
            standIns.Game.RespawnMs = 1000;
        }

        [Fact]
        public async Task EnteringWithTheTokensPutsThePlayerOnTheSelectMap()
        {
            using var player = await TestPlayer.Enter(_standIns, "enter@example.org");

            Assert.Equal("The Beyond", player.Map.Name);
            Assert.True(player.Map.ShowUI);
            Assert.IsType<JalbeVia.Data.Entities.CharacterData>(TestPlayer.Data.Objects[player.Objects[player.Map.PlayerId].Type]);
            player.Find("CreateCharacter");
        }

        [Fact]
        public async Task ABadAccessTokenOrAUsedQueueTokenIsRefused()
        {
            // An unknown access token is answered with a GmMessage whose key is not empty, not
            // with a map.
            using (var stranger = await TestPlayer.Connect(_standIns, "made-up-token"))
                Assert.False(string.IsNullOrEmpty((await stranger.Next<GmMessage>()).Key));

            var token = await TestPlayer.LoggedIn("twice@example.org");
            var queueToken = _standIns.State.QueueTokens.Issue("Local");
            // The first connection uses the queue token and is disposed. Reusing that token then
            // gets only a GmMessage.
            using (var first = await TestPlayer.Connect(_standIns, token, queueToken))
                await first.Next<GmMapInfo>();
            using var again = await TestPlayer.Connect(_standIns, token, queueToken);
            await again.Next<GmMessage>();
        }

        [Fact]
        public async Task ACharacterIsCreatedPlayedAndShownAgainAfterChangingCharacter()
        {
            using var player = await TestPlayer.Enter(_standIns, "create@example.org");

            var id = await player.Play(Warrior);

            Assert.Equal("Nexus", player.Map.Name);
            Assert.Equal(Warrior, player.Objects[player.Map.PlayerId].Type);
            Assert.Equal((short)0x1100, player.Own<Item>(StatsType.Inventory0).Type);
            Assert.Equal(player.Own<short>(StatsType.MaximumHp), player.Own<short>(StatsType.Hp));

            player.Activate(player.Find("ChangeCharacter"));
            await player.Next<GmMapInfo>(a => a.Name == "The Beyond");
            // After the change, the select map must show an object whose Player stat matches the
            // created character's id. FindOr returns 0 until that object appears.
            await player.Until(() => player.FindOr("SelectCharacter", a => (long)a.Stats[StatsType.Player] == id) != 0);
        }

        [Fact]
        public async Task ALockedClassIsRefusedAndAFullAccountNeedsASlotBoughtWithGold()
        {
            using var player = await TestPlayer.Enter(_standIns, "slots@example.org");
            var create = new GmCreate { ObjectId = player.Find("CreateCharacter"), CharacterType = Archer };

            player.Send(create);
            // Archer is refused while Warrior is allowed, so the refusal comes from the class and
            // not from the slots.
            Assert.Equal(-1, (await player.Next<GmCreateResp>()).CharacterId);

            create.CharacterType = Warrior;
            // Fills every starting slot, after which one more creation is refused.
            for (var i = 0; i < Server.Game.Characters.StartingSlots; i++)
            {
                player.Send(create);
                Assert.True((await player.Next<GmCreateResp>()).CharacterId >= 0);
            }

            player.Send(create);
            Assert.Equal(-1, (await player.Next<GmCreateResp>()).CharacterId);

            var slot = player.Find("CharacterSlot");
            // Buying with no gold only brings chat text, and creation is still refused.
            player.Send(new GmActivateObject { ObjectId = slot, Value = "gold" });
            await player.Next<GmChats>();
            player.Send(create);
            Assert.Equal(-1, (await player.Next<GmCreateResp>()).CharacterId);

            var own = _standIns.Game.Sessions.First(a => a.Player?.Id == player.Map.PlayerId).Account;
            // With SlotCost + 5 gold, a purchase leaves exactly 5. Seeing 5 on the client shows
            // the slot was paid for, and the next creation succeeds.
            own.Gold = Server.Game.GameServer.SlotCost + 5;
            player.Send(new GmActivateObject { ObjectId = slot, Value = "gold" });
            await player.Until(() => player.Own<int>(StatsType.Gold) == 5);
            player.Send(create);
            Assert.True((await player.Next<GmCreateResp>()).CharacterId >= 0);
        }

        [Fact]
        public async Task PortalsAndEscapeChangeMapsWithUpdatesFromZeroAndPingsAreAnswered()
        {
            using var player = await TestPlayer.Enter(_standIns, "portal@example.org");
            await player.Play(Warrior);

            // Each map change, by portal or by GmEscape, must start its update ids at 0 again.
            Assert.True(await player.Portal("Field"));
            Assert.True(await player.Portal("Nexus"));
            Assert.True(await player.Portal("Field"));
            player.Send(new GmEscape());
            await player.Next<GmMapInfo>(a => a.Name == "Nexus");
            Assert.Equal(0, (await player.Next<GmUpdate>()).UpdateId);

            player.Send(new GmCheckPing());
            await player.Next<GmCheckPingAck>();
        }

        [Fact]
        public async Task OthersOnTheMapSeeThePlayerMoveAndShoot()
        {
            using var mover = await TestPlayer.Enter(_standIns, "mover@example.org");
            // The second player has to use ProgramConnection, because the first one already holds
            // the static Client.
            using var watcher = await TestPlayer.Enter(_standIns, "watcher@example.org", second: true);
            await mover.Play(Warrior);
            await watcher.Play(Warrior);

            mover.Send(new GmMove { Position = new GamePoint(3.5f, 4.5f), History = Array.Empty<GamePoint>() });
            mover.Send(new GmShoot { Position = new GamePoint(3.5f, 4.5f), Angle = 1, BulletId = 7 });

            // The watcher's copy of the mover's Position stat must reach the exact moved point.
            await watcher.Until(() => watcher.Objects.TryGetValue(mover.Map.PlayerId, out var o)
                                      && o.Stats[StatsType.Position] is GamePoint p && p == new GamePoint(3.5f, 4.5f));
            var shot = (await watcher.Next<GmProjectiles>()).Projectiles.Single();
            // The projectile carries the mover's id, the client's bullet id 7, and 0x1100 as owner
            // type. That is the same type the warrior starts with in inventory slot 0.
            Assert.Equal((mover.Map.PlayerId, 7, (short)0x1100), (shot.OwnerId, shot.StartId, shot.OwnerType));
        }

        [Fact]
        public async Task ShotsKillTheEnemyWhichDropsABagAndGivesExperience()
        {
            using var player = await TestPlayer.Enter(_standIns, "hunter@example.org");
            await player.Play(Warrior);
            await player.Portal("Field");
            var enemy = player.Find("Enemy");
            var health = player.Stat<int>(enemy, StatsType.MaxHealth);

            // Each bullet is shot and then reported as a hit. Health is expected to fall by 30 per
            // bullet, so after bullet 2 it is MaxHealth − 60. The loop ends when the enemy's
            // object is removed, and it must happen within 19 bullets.
            for (ushort bullet = 1; player.Objects.ContainsKey(enemy); bullet++)
            {
                player.Send(new GmShoot { Position = player.Own<GamePoint>(StatsType.Position), BulletId = bullet });
                player.Send(new GmHit { ProjectileId = bullet, ObjectId = enemy, PlayerProj = true });
                await player.Until(() => !player.Objects.ContainsKey(enemy) || player.Stat<int>(enemy, StatsType.Health) == health - 30 * bullet);
                Assert.True(bullet < 20);
            }

            await player.Until(() => player.FindOr("LootBag", a => true) != 0);
            // The kill must drop a loot bag and give exactly 40 experience.
            Assert.Equal(40, player.Own<int>(StatsType.Exp));
        }

        [Fact]
        public async Task TheEnemyShootsThePlayerDeadWhichGetsDeathBeforeRemovalAGraveAndADeadCharacter()
        {
            string token;
            using (var player = await TestPlayer.Enter(_standIns, "victim@example.org"))
            {
                token = player.AccessToken;
                await player.Play(Warrior);
                await player.Portal("Field");
                await player.Until(() => player.FindOr("Enemy", a => true) != 0);
                player.Send(new GmMove { Position = new GamePoint(12.5f, 13.5f), History = Array.Empty<GamePoint>() });
                var id = player.Map.PlayerId;

                // Each enemy shot is reported as a hit twice, but Hp must fall only once by its
                // Damage, never below 0. For example, Hp 30 hit by 50 gives 0. The loop ends when
                // the player's object is removed.
                while (player.Objects.ContainsKey(id))
                {
                    var shot = (await player.Next<GmProjectiles>()).Projectiles.Single();
                    var hp = player.Own<short>(StatsType.Hp);
                    player.Send(new GmHit { ProjectileId = shot.StartId, ObjectId = id });
                    player.Send(new GmHit { ProjectileId = shot.StartId, ObjectId = id });
                    await player.Until(() => !player.Objects.ContainsKey(id) || player.Own<short>(StatsType.Hp) == Math.Max(0, hp - shot.Damage));
                }

                // Next drops what it skips. If the removal came before GmDeath, the second wait
                // would time out, so this order is enforced.
                var death = await player.Next<GmDeath>();
                var removal = await player.Next<GmUpdate>(a => a.RemovedObjects.Contains(id));
                Assert.Contains(id, removal.Killed);
                Assert.Contains(removal.ObjectStats, a => a.ObjectId == death.GraveId && TestPlayer.Data.Objects[a.Type].Class == "Grave");
            }

            // Logging back in with the same access token and a new queue token must show a
            // DeathDisplay object.
            using var again = await TestPlayer.Connect(_standIns, token);
            await again.Next<GmMapInfo>();
            await again.Until(() => again.FindOr("DeathDisplay", a => true) != 0);
        }

        [Fact]
        public async Task TheAbilityCostsManaUntilShortAndAPotionRestoresHpAndIsUsedUp()
        {
            using var player = await TestPlayer.Enter(_standIns, "mage@example.org");
            await player.Play(Warrior);
            var mana = player.Own<short>(StatsType.Mp);

            player.Send(new GmUseItem { SlotId = 1 });
            // Using slot 1 costs 20 mana. Of the next two uses, the second ack still shows mana −
            // 40, so the third use spent nothing.
            Assert.Equal(mana - 20, (await player.Next<GmUseItemAck>()).Mana);
            player.Send(new GmUseItem { SlotId = 1 });
            player.Send(new GmUseItem { SlotId = 1 });
            await player.Next<GmUseItemAck>();
            Assert.Equal(mana - 40, (await player.Next<GmUseItemAck>()).Mana);

            // Server state is changed under the game's lock: Hp is set to 10 and an item of type
            // 0x1110 is given, which shows up in slot 4.
            lock (_standIns.Game.Lock)
            {
                var session = _standIns.Game.Sessions.Single(a => a.Player?.Id == player.Map.PlayerId);
                session.Character.Hp = 10;
                _standIns.Game.GiveItem(session, new Item(0x1110));
            }

            await player.Until(() => player.Own<Item>(StatsType.Inventory4).Type == 0x1110);
            player.Send(new GmUseItem { SlotId = 4 });
            await player.Until(() => player.Own<Item>(StatsType.Inventory4).IsBlank);
            // The item leaves slot 4 blank and raises Hp from 10 to 110.
            Assert.Equal(110, player.Own<short>(StatsType.Hp));
        }

        [Fact]
        public async Task ItemsMoveBetweenSlotsAndBagsOnlyWhereTheirSlotTypeFits()
        {
            using var player = await TestPlayer.Enter(_standIns, "packer@example.org");
            await player.Play(Warrior);
            var me = player.Map.PlayerId;
            async Task<bool> Swap(int ownerA, byte slotA, int ownerB, byte slotB)
            {
                player.Send(new GmSwap { OwnerA = ownerA, SlotA = slotA, OwnerB = ownerB, SlotB = slotB });
                return (await player.Next<GmSwapAck>()).Success;
            }

            // Slot 0 moves to slot 4, but slot 4 cannot go to slot 2. Owner −2 as a target puts
            // the item into a new loot bag holding type 0x1100.
            Assert.True(await Swap(me, 0, me, 4));
            Assert.False(await Swap(me, 4, me, 2));
            Assert.True(await Swap(me, 4, -2, 0));
            await player.Until(() => player.FindOr("LootBag", a => ((Item)a.Stats[StatsType.Inventory0]).Type == 0x1100) != 0);
            var bag = player.FindOr("LootBag", a => ((Item)a.Stats[StatsType.Inventory0]).Type == 0x1100);

            // Taking the item back through slot 12 into slot 0 empties the bag. The bag's object
            // must then be removed and slot 4 left blank.
            Assert.True(await Swap(bag, 0, me, 12));
            Assert.True(await Swap(me, 12, me, 0));
            await player.Until(() => !player.Objects.ContainsKey(bag) && player.Own<Item>(StatsType.Inventory0).Type == 0x1100);
            Assert.True(player.Own<Item>(StatsType.Inventory4).IsBlank);
        }
    }
}
