// Stand-in for the game server (stubs/Server), not the real one: a running map built from a Map
// element of Assets/Maps.xml.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using JalbeVia.Geometry;
using JalbeVia.Maps;
using JalbeVia.Tools;

namespace Server.Game
{
    /// <summary>
    /// A map's tiles (Tile elements, each a type over x, y, w by h cells) and its objects. The
    /// players on it see every object of it; objects removed since the last tick leave the
    /// clients' worlds with the next update, those in Killed as killed.
    /// </summary>
    public class GameMap
    {
        public readonly XElement Definition;
        public readonly string Name;
        public readonly int Width, Height;
        public readonly MapElement[] Tiles;
        public readonly Dictionary<int, MapObject> Objects = new Dictionary<int, MapObject>();
        public readonly HashSet<int> Killed = new HashSet<int>();

        /// <summary>
        /// Enemy projectiles in flight by projectile id: the damage a hit by it does, the type of
        /// the enemy that shot it and when it is forgotten.
        /// </summary>
        public readonly Dictionary<int, (int Damage, short OwnerType, long Until)> EnemyShots = new Dictionary<int, (int, short, long)>();
        public int NextProjectileId;

        public GameMap(XElement definition)
        {
            Definition = definition;
            Name = definition.Attribute("name").Value;
            Width = int.Parse(definition.Attribute("width").Value, CultureInfo.InvariantCulture);
            Height = int.Parse(definition.Attribute("height").Value, CultureInfo.InvariantCulture);
            Tiles = definition.Elements("Tile").Select(a => Element(a)).ToArray();
        }

        /// <summary>
        /// The map's music: its music attribute, or silence.
        /// </summary>
        public string Music => Definition.Attribute("music")?.Value ?? "";

        /// <summary>
        /// Where players arrive: the map's spawnX/spawnY attributes, else its middle.
        /// </summary>
        public GamePoint Spawn => new GamePoint(
            float.Parse(Definition.Attribute("spawnX")?.Value ?? (Width / 2).ToString(), CultureInfo.InvariantCulture) + 0.5f,
            float.Parse(Definition.Attribute("spawnY")?.Value ?? (Height / 2).ToString(), CultureInfo.InvariantCulture) + 0.5f);

        public IEnumerable<Session> Players => Objects.Values.Where(a => a.Session != null).Select(a => a.Session).ToList();

        public void Add(MapObject obj)
        {
            Objects[obj.Id] = obj;
        }

        /// <summary>
        /// Takes the object off the map; a killed one is shown dying.
        /// </summary>
        public void Remove(MapObject obj, bool killed = false)
        {
            if (Objects.Remove(obj.Id) && killed)
                Killed.Add(obj.Id);
        }

        public static MapElement Element(XElement element)
        {
            return new MapElement
            {
                Type = StringUtils.ParseShort(element.Attribute("type").Value),
                X = short.Parse(element.Attribute("x").Value, CultureInfo.InvariantCulture),
                Y = short.Parse(element.Attribute("y").Value, CultureInfo.InvariantCulture),
                Width = byte.Parse(element.Attribute("w")?.Value ?? "1", CultureInfo.InvariantCulture),
                Height = byte.Parse(element.Attribute("h")?.Value ?? "1", CultureInfo.InvariantCulture)
            };
        }
    }
}
