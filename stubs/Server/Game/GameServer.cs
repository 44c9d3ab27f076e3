// Stand-in for the game server (stubs/Server), not the real one: the connections, the handler
// registry, the tick that sends each client its GmUpdate, and the helpers the handlers share.
// The handlers themselves are in the other GameServer.*.cs files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using JalbeVia.Data;
using JalbeVia.Geometry;
using JalbeVia.Structures;
using WelleMex.Packets;
using WelleMex.Packets.Game;
using WelleMex.Packets.Game.GameServer;
using WelleMex.Packets.Stats;

namespace Server.Game
{
    /// <summary>
    /// Marks a GameServer method void M(Session, GmX) as the handler of one client packet type.
    /// Packets other than GmHello reach handlers only once the session has an account.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class HandlesAttribute : Attribute
    {
        public readonly GmPacketType Type;
        public HandlesAttribute(GmPacketType type) => Type = type;
    }

    /// <summary>
    /// Marks a GameServer method void M(Session, MapObject, GmActivateObject) as what
    /// GmActivateObject does on objects of that data Class (Portal, CharacterSlot...).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ActivatesAttribute : Attribute
    {
        public readonly string Class;
        public ActivatesAttribute(string className) => Class = className;
    }

    /// <summary>
    /// Marks a GameServer method void M(GameMap, long nowMs) run on every map with players
    /// each tick, before the updates go out.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class TicksAttribute : Attribute
    {
    }

    /// <summary>
    /// Listens on 127.0.0.1:6410 and speaks WelleMex's GmPacket both ways, framed as the queue
    /// is (Int32 LE length of id byte plus body, id byte, body). All game state is changed under
    /// Lock, by one packet handler or the tick at a time. Every TickMs each client that asked for
    /// updates gets a GmUpdate (ids 0, 1, 2... from each GmMapInfo): new objects with all their
    /// stats, changed stats, removed and killed objects.
    /// </summary>
    public partial class GameServer
    {
        public const int Port = 6410;
        public const int TickMs = 100;
        private const int MaxPacketLength = 1 << 16;

        /// <summary>
        /// The map a client enters to pick a character (the client's own name for it, which
        /// shows the character unlocks) and the map play starts on and GmEscape returns to.
        /// The code names neither; these are the plainest picks.
        /// </summary>
        public const string SelectMapName = "The Beyond";
        public const string HubMapName = "Nexus";

        public readonly State State;
        public readonly Characters Characters = new Characters();
        public readonly object Lock = new object();
        public readonly List<Session> Sessions = new List<Session>();

        private readonly int _port;
        private readonly Dictionary<string, XElement> _mapDefinitions;
        private readonly Dictionary<string, GameMap> _sharedMaps = new Dictionary<string, GameMap>();
        private readonly Dictionary<GmPacketType, MethodInfo> _handlers = new Dictionary<GmPacketType, MethodInfo>();
        private readonly Dictionary<string, MethodInfo> _activators = new Dictionary<string, MethodInfo>();
        private readonly List<MethodInfo> _tickers = new List<MethodInfo>();
        private readonly System.Diagnostics.Stopwatch _clock = System.Diagnostics.Stopwatch.StartNew();
        private int _nextObjectId = 1;

        public GameServer(State state, string assetsDirectory, int port = Port)
        {
            State = state;
            _port = port;
            _mapDefinitions = XElement.Load(Path.Combine(assetsDirectory, "Maps.xml")).Elements("Map")
                .ToDictionary(a => a.Attribute("name").Value);

            foreach (var method in typeof(GameServer).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                foreach (var handles in method.GetCustomAttributes<HandlesAttribute>())
                    _handlers.Add(handles.Type, method);
                foreach (var activates in method.GetCustomAttributes<ActivatesAttribute>())
                    _activators.Add(activates.Class, method);
                if (method.GetCustomAttribute<TicksAttribute>() != null)
                    _tickers.Add(method);
            }
        }

        public GameData Data => State.Assets.Data;

        /// <summary>
        /// Milliseconds since the server started.
        /// </summary>
        public long Now => _clock.ElapsedMilliseconds;

        public void Start(CancellationToken stop)
        {
            Framing.Listen(_port, stop, Serve);
            Task.Run(() => TickLoop(stop));
        }

        private async Task Serve(TcpClient client)
        {
            var session = new Session(client);
            lock (Lock)
                Sessions.Add(session);
            try
            {
                while (true)
                    Handle(session, await Framing.ReadPacket(session.Stream, MaxPacketLength));
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is ObjectDisposedException || e is SocketException)
            {
                // The client went away, or sent a length the stand-in does not take.
            }
            finally
            {
                lock (Lock)
                {
                    Sessions.Remove(session);
                    LeaveMap(session);
                }

                client.Dispose();
                Log($"{session.Address} left");
            }
        }

        private void Handle(Session session, byte[] data)
        {
            GmPacket packet;
            try
            {
                packet = GmPacket.Parse(data);
            }
            catch (Exception)
            {
                Log($"{session.Address}: unknown packet {data[0]}");
                return;
            }

            lock (Lock)
            {
                if (!_handlers.TryGetValue(packet.Type, out var handler))
                    return;
                if (session.Account == null && packet.Type != GmPacketType.Hello)
                    return;
                try
                {
                    handler.Invoke(this, new object[] { session, packet });
                }
                catch (TargetInvocationException e)
                {
                    Log($"{session.Address}: {packet.Type} failed: {e.InnerException}");
                }
            }
        }

        private async Task TickLoop(CancellationToken stop)
        {
            while (!stop.IsCancellationRequested)
            {
                try
                {
                    await Task.Delay(TickMs, stop);
                }
                catch (OperationCanceledException)
                {
                    return;
                }

                lock (Lock)
                {
                    try
                    {
                        Tick();
                    }
                    catch (Exception e)
                    {
                        Log($"tick failed: {e}");
                    }
                }
            }
        }

        /// <summary>
        /// Runs the tickers on every map with players, then sends each started client its update.
        /// </summary>
        private void Tick()
        {
            var maps = Sessions.Where(a => a.Map != null).Select(a => a.Map).Distinct().ToList();
            foreach (var map in maps)
                foreach (var ticker in _tickers)
                    ticker.Invoke(this, new object[] { map, Now });

            foreach (var map in maps)
            {
                var changes = map.Objects.Values.ToDictionary(a => a.Id, a => a.Stats.GetUpdated());
                foreach (var session in Sessions.Where(a => a.Map == map && a.Started))
                    SendUpdate(session, changes);
                map.Killed.Clear();
            }
        }

        private void SendUpdate(Session session, Dictionary<int, Stat[]> changes)
        {
            var map = session.Map;
            var removed = session.Known.Where(a => !map.Objects.ContainsKey(a)).ToArray();
            session.Known.ExceptWith(removed);

            var stats = new List<ExportedStats>();
            foreach (var obj in map.Objects.Values)
            {
                if (session.Known.Add(obj.Id))
                    stats.Add(new ExportedStats(obj.Id, true, obj.Type, false, false, obj.Stats.GetStats()));
                else if (changes.TryGetValue(obj.Id, out var changed) && changed.Length > 0)
                    stats.Add(new ExportedStats(obj.Id, false, obj.Type, false, false, changed));
            }

            session.Send(new GmUpdate
            {
                UpdateId = session.NextUpdateId++,
                RemovedObjects = removed,
                Killed = removed.Where(map.Killed.Contains).ToArray(),
                ObjectStats = stats.ToArray(),
                Dt = TickMs
            });
        }

        // ---- Helpers for the handlers -------------------------------------------------------

        /// <summary>
        /// The shared map of that name (hub, play area...), made from Maps.xml on first use with
        /// the objects its Object elements place.
        /// </summary>
        public GameMap SharedMap(string name)
        {
            if (!_sharedMaps.TryGetValue(name, out var map))
            {
                map = NewMap(name);
                _sharedMaps[name] = map;
            }

            return map;
        }

        /// <summary>
        /// A new instance of the Maps.xml map with the objects its Object elements place.
        /// </summary>
        public GameMap NewMap(string name)
        {
            var map = new GameMap(_mapDefinitions[name]);
            foreach (var element in map.Definition.Elements("Object"))
                PlaceObject(map, element);
            return map;
        }

        /// <summary>
        /// Puts the object a Maps.xml Object element describes on the map: at the middle of its
        /// cell, its name attribute as Name stat, an entity at full health.
        /// </summary>
        public MapObject PlaceObject(GameMap map, XElement element)
        {
            var placed = GameMap.Element(element);
            var obj = AddObject(map, placed.Type, new GamePoint(placed.X + 0.5f, placed.Y + 0.5f));
            obj.Definition = element;
            if (element.Attribute("name") != null)
                obj.Set(StatsType.Name, element.Attribute("name").Value);
            if (obj.Data is JalbeVia.Data.Entities.EntityData entity)
            {
                obj.Set(StatsType.MaxHealth, entity.MaxHealth);
                obj.Set(StatsType.Health, entity.MaxHealth);
            }

            return obj;
        }

        /// <summary>
        /// Puts a new object of a GameData.Objects type on the map; its stats can be set until
        /// the next tick sends it.
        /// </summary>
        public MapObject AddObject(GameMap map, short type, GamePoint position)
        {
            var obj = new MapObject(_nextObjectId++, Data.Objects[type]);
            obj.Position = position;
            map.Add(obj);
            return obj;
        }

        public void RemoveObject(GameMap map, MapObject obj, bool killed = false) => map.Remove(obj, killed);

        public IEnumerable<Session> PlayersOn(GameMap map) => map.Players;

        /// <summary>
        /// The player of that name on the map, or on any map when map is null; null if none.
        /// </summary>
        public Session FindPlayer(string name, GameMap map = null)
        {
            return Sessions.FirstOrDefault(a => a.Player != null && (map == null || a.Map == map)
                                               && string.Equals(a.Player.Get<string>(StatsType.Name), name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Sends the packet to every client on the map (the character-select map included),
        /// but the one left out.
        /// </summary>
        public void SendToMap(GameMap map, GmPacket packet, Session except = null)
        {
            foreach (var session in Sessions.Where(a => a.Map == map && a != except))
                session.Send(packet);
        }

        /// <summary>
        /// Moves the client to another map: its player leaves the old one, a new player object
        /// (of the character's class, or the select map's stand-in player) is put at the new
        /// map's spawn, and the client gets GmMapInfo. Tiles and updates follow its
        /// GmStartUpdate.
        /// </summary>
        public void SwitchMap(Session session, GameMap map)
        {
            LeaveMap(session);
            session.Map = map;
            session.Started = false;
            session.NextUpdateId = 0;
            session.Known.Clear();
            session.Shots.Clear();

            var character = session.Character ?? Character.New(SelectMapClass(session.Account), 0, session.Account.Id);
            session.Player = AddObject(map, character.Type, map.Spawn);
            session.Player.Session = session;
            UpdatePlayer(session, character);

            session.Send(new GmMapInfo
            {
                Name = map.Name,
                Width = map.Width,
                Height = map.Height,
                PlayerId = session.Player.Id,
                CanTeleport = false,
                ShowUI = true,
                Music = map.Music,
                Levels = "",
                Quote = "",
                Image = "",
                AmbientLight = 0xFFFFFF,
                LightInfluence = 0,
                ForceAngle = 0
            });
            Log($"{session.Address} on {map.Name}");
        }

        private void LeaveMap(Session session)
        {
            if (session.Map != null && session.Player != null)
                session.Map.Remove(session.Player);
            session.Player = null;
        }

        /// <summary>
        /// Sets the player object's stats from the character (the session's, or the one given);
        /// only those that changed go out with the next update.
        /// </summary>
        public void UpdatePlayer(Session session, Character character = null)
        {
            character ??= session.Character;
            var player = session.Player;
            if (player == null || character == null)
                return;

            player.Set(StatsType.Name, session.Account.Username);
            player.Set(StatsType.AccountId, (long)session.Account.Id);
            player.Set(StatsType.Level, character.Level);
            player.Set(StatsType.Exp, character.Exp);
            player.Set(StatsType.MaxExp, character.MaxExp);
            player.Set(StatsType.MaximumHp, character.MaxHp);
            player.Set(StatsType.Hp, character.Hp);
            player.Set(StatsType.MaxHealth, (int)character.MaxHp);
            player.Set(StatsType.Health, (int)character.Hp);
            player.Set(StatsType.MaximumMp, character.MaxMp);
            player.Set(StatsType.Mp, character.Mp);
            player.Set(StatsType.Attack, character.Attack);
            player.Set(StatsType.Armor, character.Armor);
            player.Set(StatsType.Speed, character.Speed);
            player.Set(StatsType.Dexterity, character.Dexterity);
            player.Set(StatsType.Vitality, character.Vitality);
            player.Set(StatsType.Wisdom, character.Wisdom);
            player.Set(StatsType.HasBackpack, (byte)1);
            for (var i = 0; i < Character.Slots; i++)
                player.Set(SlotStat(i), character.Items[i]);
            player.Set(StatsType.Gold, session.Account.Gold);
            player.Set(StatsType.Platinum, session.Account.Platinum);
        }

        /// <summary>
        /// The player stat of a slot in the client's numbering: 0-11 Inventory0-11, 12-19
        /// Backpack0-7.
        /// </summary>
        public static StatsType SlotStat(int slot) => slot < 12 ? StatsType.Inventory0 + slot : StatsType.Backpack0 + (slot - 12);

        /// <summary>
        /// Puts the item in the player's first free inventory or backpack slot (4-19); false
        /// when all are full or the player is on the select map.
        /// </summary>
        public bool GiveItem(Session session, Item item)
        {
            var character = session.Character;
            if (character == null)
                return false;
            for (var i = 4; i < Character.Slots; i++)
            {
                if (!character.Items[i].IsBlank)
                    continue;
                character.Items[i] = item;
                UpdatePlayer(session);
                return true;
            }

            return false;
        }

        public static void Log(string message)
        {
            Console.WriteLine($"[game] {message}");
        }
    }
}
