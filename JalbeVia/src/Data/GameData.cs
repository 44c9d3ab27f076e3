/*
 * Loads the game's definition data: every XML file under a data folder (or a supplied folder) is
 * kept as raw bytes and parsed into lookup tables keyed by numeric type, by string id, or by
 * category, and every file in the assets folder is kept as raw bytes. SortObject routes each
 * parsed object into tables by its runtime class name, and GenerateHallucinatingGroup runs last
 * because it snapshots the finished Objects table. InitializeShared builds one shared instance,
 * which the static helpers read. MapDungeons is a separate pass that fills static type-to-label
 * maps from comments in the XML files. Affix rolls build weighted selectors on first use, cache
 * them, and do this under a lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;
using JalbeVia.Attributes;
using JalbeVia.Data.Affixes;
using JalbeVia.Data.Containers;
using JalbeVia.Data.Entities;
using JalbeVia.Data.Items;
using JalbeVia.Data.Map;
using JalbeVia.Tools;
using JalbeVia.Tools.WeightedRandom;
using ConsoleColor = System.ConsoleColor;

namespace JalbeVia.Data
{
    /// <summary>
    /// Holds both per-instance tables filled by Initialize and static state (Shared, the dungeon
    /// maps) that every instance sees.
    /// </summary>
    public class GameData
    {
        /// <summary>
        /// Distinct dungeon labels in first-seen order, taken from the trimmed text of XML comments
        /// by MapObject.
        /// </summary>
        public static List<string> Dungeons = new List<string>();
        /// <summary>
        /// Type from an Enemies.xml element to the text of the nearest preceding comment, or "None"
        /// if no comment came before it. Dictionary.Add throws on a repeated type.
        /// </summary>
        public static Dictionary<short, string> ObjectDungeonMap = new Dictionary<short, string>();
        /// <summary>
        /// Filled by the MapObject branch that handles file names ending in Objects.xml rather than
        /// Enemies.xml.
        /// </summary>
        public static Dictionary<short, string> TileDungeonMap = new Dictionary<short, string>();

        #region Const / Static variables

        /// <summary>
        /// SortEquipTier keys the tier tables by the raw Tier value, so equipment with these tiers
        /// would be grouped under -1 and -2.
        /// </summary>
        public const short Tier_Unique = -1,
            Tier_Relic = -2;

        public const short Santa_Hat_Type = 0x0A72;

        /// <summary>
        /// Set once by InitializeShared. GetObjectOrItem and GetAffixFromGroups dereference it
        /// directly, so InitializeShared must run before either is called.
        /// </summary>
        public static GameData Shared;

        #endregion

        #region Collections

        //assets
        public Dictionary<string, byte[]> AssetBuffers = new Dictionary<string, byte[]>();

        /// <summary>
        /// Keyed by BagType. A later bag with the same BagType replaces the earlier one, and this
        /// write happens before the Objects duplicate check.
        /// </summary>
        public Dictionary<byte, LootBagData> LootBags = new Dictionary<byte, LootBagData>();

        //xmls
        public Dictionary<string, byte[]> XmlBuffers = new Dictionary<string, byte[]>();

        /// <summary>
        /// Group name to the types in that group, in parse order.
        /// </summary>
        public Dictionary<string, List<short>> Groups = new Dictionary<string, List<short>>();

        /// <summary>
        /// Lights by numeric type. LightIds holds the same LightData instances by string id. Both
        /// are filled only from files whose root element is Lights.
        /// </summary>
        public Dictionary<short, LightData> Lights = new Dictionary<short, LightData>();
        public Dictionary<string, LightData> LightIds = new Dictionary<string, LightData>();

        /// <summary>
        /// The first eight entries are base gems and the next eight are fused gems in the same stat
        /// order. For example, index 3 is "Attack Gem" and index 3 + 8 = 11 is "Fused Attack Gem".
        /// </summary>
        public string[] Gems =
        {
            "Health Gem", "Mana Gem", "Armor Gem", "Attack Gem", "Dexterity Gem",
            "Speed Gem", "Vitality Gem", "Wisdom Gem", "Fused Health Gem", "Fused Mana Gem", "Fused Armor Gem",
            "Fused Attack Gem", "Fused Dexterity Gem",
            "Fused Speed Gem", "Fused Vitality Gem", "Fused Wisdom Gem"
        };

        /// <summary>
        /// Same stat order as the first eight entries of Gems, so Dusts[i] and Gems[i] name the
        /// same stat.
        /// </summary>
        public string[] Dusts =
        {
            "Health Dust", "Mana Dust", "Armor Dust", "Attack Dust", "Dexterity Dust",
            "Speed Dust", "Vitality Dust", "Wisdom Dust"
        };

        /// <summary>
        /// Filled in ParseXml. Each group collects its affixes, and GetAffixFromGroups reads them
        /// per slot.
        /// </summary>
        public Dictionary<string, AffixGroup> AffixGroups = new Dictionary<string, AffixGroup>();
        /// <summary>
        /// Keyed by affix type. A later affix with the same type replaces the earlier one.
        /// </summary>
        public Dictionary<short, AffixData> Affixes = new Dictionary<short, AffixData>();

        /// <summary>
        /// Four plain crates followed by their Glorious counterparts in the same order, so Crates[i
        /// + 4] is the Glorious form of Crates[i].
        /// </summary>
        public string[] Crates =
        {
            "Weapon Crate", "Ability Crate", "Armor Crate", "Ring Crate", "Glorious Weapon Crate",
            "Glorious Ability Crate", "Glorious Armor Crate", "Glorious Ring Crate"
        };

        public List<short> Grave_Types = new List<short>
        {
            0x0A15, 0x0A16, 0x0A17, 0x0A18, 0x0A19, 0x0A1A
        };

        /// <summary>
        /// Slot types whose equipment SortEquipTier places in AbilityTiers.
        /// </summary>
        public readonly SlotType[] AbilitySlots =
            {SlotType.Cape, SlotType.Staff, SlotType.Talisman, SlotType.Quiver, SlotType.Whip, SlotType.Mask, SlotType.Mortar, SlotType.Crosier, SlotType.Helmet};

        /// <summary>
        /// Tier number to the ability equipment of that tier, in parse order.
        /// </summary>
        public readonly Dictionary<short, List<EquipmentData>> AbilityTiers = new Dictionary<short, List<EquipmentData>>();
        public readonly SlotType[] AccessorySlots = {SlotType.Accessory};
        public readonly Dictionary<short, List<EquipmentData>> AccessoryTiers = new Dictionary<short, List<EquipmentData>>();
        public readonly SlotType[] ArmorSlots = {SlotType.Heavy, SlotType.Robe, SlotType.Light};
        public readonly Dictionary<short, List<EquipmentData>> ArmorTiers = new Dictionary<short, List<EquipmentData>>();
        public readonly Dictionary<string, AssetData> Assets = new Dictionary<string, AssetData>();
        public readonly Dictionary<int, BannerData> Banners = new Dictionary<int, BannerData>();
        public readonly Dictionary<Challenge, ChallengeData> Challenges = new Dictionary<Challenge, ChallengeData>();
        public readonly Dictionary<short, EquipmentData> Equipment = new Dictionary<short, EquipmentData>();
        public readonly Dictionary<string, EquipmentData> EquipmentId = new Dictionary<string, EquipmentData>();
        public readonly Dictionary<EssenceType, List<ItemData>> EssenceRewards = new Dictionary<EssenceType, List<ItemData>>();
        /// <summary>
        /// A one-element array holding the SlotType enum's default value.
        /// </summary>
        public readonly SlotType[] GenericSlots = new SlotType[1];

        /// <summary>
        /// Besides parsed items, this holds the blank entries at -1 and 0 that SetBlank adds.
        /// </summary>
        public readonly Dictionary<short, ItemData> Items = new Dictionary<short, ItemData>();

        /// <summary>
        /// Case-insensitive, so "Health Gem" and "health gem" find the same item. ObjectsId
        /// compares the same way. EquipmentId, CharactersIds and EmoteCommands use the default
        /// case-sensitive comparer.
        /// </summary>
        public readonly Dictionary<string, ItemData> ItemsId =
            new Dictionary<string, ItemData>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// For each essence type, the highest Reward.Cost among the items in EssenceRewards. It is
        /// recomputed every time an item is added.
        /// </summary>
        public readonly Dictionary<EssenceType, short> MaxEssenceCost = new Dictionary<EssenceType, short>();

        public readonly Dictionary<short, GameObjectData> Objects = new Dictionary<short, GameObjectData>();

        public readonly Dictionary<string, GameObjectData> ObjectsId =
            new Dictionary<string, GameObjectData>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Keyed by RegionType from Region elements. A later region with the same type replaces the
        /// earlier one.
        /// </summary>
        public readonly Dictionary<RegionType, RegionData> Regions = new Dictionary<RegionType, RegionData>();
        public readonly Dictionary<short, SkinData> Skins = new Dictionary<short, SkinData>();
        /// <summary>
        /// Filled from Ground elements, not from Object elements.
        /// </summary>
        public readonly Dictionary<short, TileData> Tiles = new Dictionary<short, TileData>();

        //types to emote data, for use with emote button
        public readonly Dictionary<short, ItemData> Emotes = new Dictionary<short, ItemData>();
        /// <summary>
        /// Keys are stored lowercased, so a lookup must lowercase the command first.
        /// </summary>
        public readonly Dictionary<string, ItemData> EmoteCommands = new Dictionary<string, ItemData>();

        /// <summary>
        /// Character objects by id and by type. Both tables are filled with Add, so a repeated id
        /// or type throws during loading.
        /// </summary>
        public readonly Dictionary<string, GameObjectData> CharactersIds = new Dictionary<string, GameObjectData>();
        public readonly Dictionary<short, GameObjectData> CharactersTypes = new Dictionary<short, GameObjectData>();

        public readonly SlotType[] WeaponSlots =
            {SlotType.Axe, SlotType.Element, SlotType.Dagger, SlotType.Bow};

        public readonly Dictionary<short, List<EquipmentData>> WeaponTiers = new Dictionary<short, List<EquipmentData>>();
        /// <summary>
        /// Caches one weighted selector per slot-and-group combination. It is keyed by a string
        /// hash and is read and written only while AffixesLock is held.
        /// </summary>
        private readonly Dictionary<int, DynamicRandomSelector<AffixData>> AffixWeights = new Dictionary<int, DynamicRandomSelector<AffixData>>();
        private readonly object AffixesLock = new object();
        /// <summary>
        /// Sum of Tiers across all parsed challenges, not the number of challenges.
        /// </summary>
        public int ChallengeCount;
        /// <summary>
        /// Difficulty index (0 to 5), then Exp category, then the enemies in that category. Only
        /// enemies whose Exp is listed in PossibleExpDailyGold and whose Difficulty is not "unset"
        /// are added.
        /// </summary>
        public Dictionary<int, Dictionary<string, List<EnemyData>>> DailyGoldEnemies = new Dictionary<int, Dictionary<string, List<EnemyData>>>();
        /// <summary>
        /// Assigned by GenerateHallucinatingGroup. It stays null until that runs.
        /// </summary>
        public GameObjectData[] Hallucinating;

        /// <summary>
        /// Decides which Exp values qualify an enemy for DailyGoldEnemies, and sets the order of
        /// the sections in the daily-gold report.
        /// </summary>
        public static List<string> PossibleExpDailyGold = new List<string>()
        {
            "Minion",
            "GreaterMinion",
            "MiniBoss",
            "DungeonMinion",
            "DungeonGreaterMinion",
            "DungeonBoss"
        };

        #endregion

        //other
        public Dictionary<short, ItemData> BuyableItems = new Dictionary<short, ItemData>();
        /// <summary>
        /// Filter name to FilterData, filled only from files whose root element is EmoteFilters.
        /// </summary>
        public Dictionary<string, FilterData> EmoteFilters = new Dictionary<string, FilterData>();
        /// <summary>
        /// Emote items grouped by their Filter value. Emotes with an empty filter are left out.
        /// </summary>
        public Dictionary<string, List<ItemData>> EmotesByFilter = new Dictionary<string, List<ItemData>>();
        public Dictionary<string, FilterData> TitleItemFilters = new Dictionary<string, FilterData>();
        public Dictionary<string, List<ItemData>> TitleItemsByFilter = new Dictionary<string, List<ItemData>>();
        /// <summary>
        /// Keyed by title type. A later title with the same type replaces the earlier one.
        /// </summary>
        public Dictionary<short, TitleData> Titles = new Dictionary<short, TitleData>();
        /// <summary>
        /// Title type to the item type that grants it. If several items grant the same title, the
        /// last one parsed wins.
        /// </summary>
        public Dictionary<short, short> TitleToItem = new Dictionary<short, short>();
        #region Init Methods

        /// <summary>
        /// Gets a new instance of GameData loaded from the Data folder,
        /// or from the given xml path if one is supplied.
        /// </summary>
        public GameData(string xmlsPath = null)
        {
            // SetBlank runs after parsing, so its blank entries overwrite any parsed item whose
            // type is -1 or 0.
            Initialize(xmlsPath);
            SetBlank();
        }

        /// <summary>
        /// Gets a new instance of GameData.
        /// </summary>
        /// <param name="empty">Determines if the instance actually contains any data</param>
        public GameData(bool empty)
        {
            // With empty set to true, nothing is read from disk and Items holds only the two blank
            // entries.
            if (!empty)
                Initialize();
            SetBlank();
        }

        /// <summary>
        /// Initializes the SharedGameData ensuring that it stays a singleton.
        /// </summary>
        public static void InitializeShared()
        {
            // Later calls return early, so the first instance built is kept.
            if (Shared != null)
                return;
            Shared = new GameData();
            // These counts are taken after loading; Items includes the blank entries from
            // SetBlank.
            Logger.Log("GameData", $"Loaded {Shared.Objects.Count} GameObjects...", ConsoleColor.Gray);
            Logger.Log("GameData", $"Loaded {Shared.Items.Count} Items...", ConsoleColor.Gray);
            Logger.Log("GameData", $"Loaded {Shared.Affixes.Count} Affixes...", ConsoleColor.Gray);
            Logger.Log("GameData", $"Loaded {Shared.Lights.Count} Lights...", ConsoleColor.Gray);
            Logger.Log("GameData", $"Loaded {Shared.Tiles.Count} Tiles...", ConsoleColor.Gray);
            Logger.Log("GameData", $"Loaded {Shared.Regions.Count} Regions...", ConsoleColor.Gray);
            Logger.Log("GameData", $"Loaded {Shared.AssetBuffers.Count} Images...", ConsoleColor.Gray);
            Logger.Log("GameData", $"Loaded {Shared.Titles.Count} Titles...", ConsoleColor.Gray);
            Logger.Log("GameData", $"Loaded {Shared.XmlBuffers.Count} Xmls...", ConsoleColor.Gray);
            Logger.Log("GameData", $"Loaded {Shared.EmoteFilters.Count} Emote Filters...", ConsoleColor.Gray);
            Logger.Log("GameData", $"Loaded {Shared.TitleItemFilters.Count} Title Filters...", ConsoleColor.Gray);
        }

        /// <summary>
        /// Prevents random access exception for players if the value is required and hasnt been recieved before
        /// </summary>
        private void SetBlank()
        {
            // Type -1 with the Universal slot type, so lookups by -1 or 0 return this instead of
            // failing.
            ItemData blank = new ItemData
            {
                Type = -1,
                SlotType = SlotType.Universal
            };
            // Both keys point to the same instance.
            Items[-1] = blank;
            Items[0] = blank;
        }

        /// <summary>
        /// Objects are checked before items, so an id present in both tables returns the object.
        /// Both lookups ignore case. Returns null when the id is in neither table.
        /// </summary>
        public static GameObjectData GetObjectOrItem(string id)
        {
            if (Shared.ObjectsId.ContainsKey(id))
                return Shared.ObjectsId[id];
            else if (Shared.ItemsId.ContainsKey(id))
                return Shared.ItemsId[id];
            return null;
        }

        /// <summary>
        /// Throws a plain Exception if Shared is unset or the id is not an item id. Object ids do
        /// not satisfy this check.
        /// </summary>
        public static void ThrowIfItemNotFound(string itemId)
        {
            if (Shared == null)
                throw new Exception("Game Data is not initialized.");

            if (!Shared.ItemsId.ContainsKey(itemId))
                throw new Exception($"Item {itemId} not found.");
        }

        /// <summary>
        /// Sets up all the GameData, from the xmls to the small assets.
        /// </summary>
        /// <param name="xmlsPath">the path to the xmls</param>
        private void Initialize(string xmlsPath = null)
        {
            // xmlsPath replaces only the XML folder; assets are still read from the default
            // Data/Assets folder.
            string innerPath = StringUtils.InnerFilePath("Data/Xmls/");
            if (!string.IsNullOrEmpty(xmlsPath))
                innerPath = xmlsPath;

            // Searches subfolders too. XmlBuffers is keyed by file name without extension, so two
            // same-named files in different folders keep only the last buffer, but both files are
            // still parsed.
            foreach (string file in Directory.EnumerateFiles(innerPath, "*.xml", SearchOption.AllDirectories))
            {
                XmlBuffers[Path.GetFileNameWithoutExtension(file)] = File.ReadAllBytes(file);
                // Each file is read twice: once as raw bytes for XmlBuffers and once as an XML
                // tree for ParseXml.
                ParseXml(XElement.Load(file));
            }

            // Only the top level of the assets folder is read. Each file is stored under its name
            // without extension.
            foreach (string asset in Directory.EnumerateFiles(StringUtils.InnerFilePath("Data/Assets/"), "*", SearchOption.TopDirectoryOnly))
                ParseAsset(Path.GetFileNameWithoutExtension(asset), File.ReadAllBytes(asset));

            // Must come after every XML file is parsed, because it copies the contents of Objects
            // at this moment.
            GenerateHallucinatingGroup();
        }

        /// <summary>
        /// Builds a plain-text report of DailyGoldEnemies: one section per difficulty, with Exp
        /// headings in PossibleExpDailyGold order and one line per enemy. For example, an enemy
        /// with TypeHex "1A2" and Id "Slime" is written as "(0x1A2) - Slime".
        /// </summary>
        private void GenerateDailyGoldEnemiesFile()
        {
            StringBuilder sb = new StringBuilder();
            // Covers difficulty indexes 0 to 5 inclusive, which gives six sections.
            for (int i = 0; i <= 5; i++)
            {
                string diff = "";
                switch (i)
                {
                    case 1:
                        diff = "Intermediate";
                        break;
                    case 2:
                        diff = "Experienced";
                        break;
                    case 3:
                        diff = "Advanced";
                        break;
                    case 4:
                        diff = "Expert";
                        break;
                    case 5:
                        diff = "Endgame";
                        break;
                    // Index 0 falls through to here, which matches SortObject mapping unknown or
                    // Beginner difficulties to 0.
                    default:
                        diff = "Beginner";
                        break;
                }

                sb.AppendLine("----------------------------- " + diff + " -----------------------------");
                // A difficulty with no enemies still gets its header line, but no Exp headings.
                if (DailyGoldEnemies.ContainsKey(i))
                {
                    var exps = DailyGoldEnemies[i];
                    foreach (var exp in PossibleExpDailyGold)
                    {
                        sb.AppendLine("------- " + exp + " -------");
                        if (exps.ContainsKey(exp))
                        {
                            var list = exps[exp];
                            foreach (var e in list)
                                sb.AppendLine("(0x" + e.TypeHex + ") - " + e.Id);
                        }
                    }
                }
            }

            // Replaces any existing file at this path.
            File.WriteAllText("C://DailyGold.txt", sb.ToString());
        }

        /// <summary>
        /// Uses the default Data/Xmls folder regardless of any xmlsPath given to the constructor.
        /// The static maps use Add, so running this twice over the same files throws on the first
        /// repeated type.
        /// </summary>
        public void MapDungeons()
        {
            foreach (string file in Directory.EnumerateFiles(StringUtils.InnerFilePath("Data/Xmls/"), "*.xml", SearchOption.AllDirectories))
            {
                // Suffix match, so any file name ending in Enemies.xml or Objects.xml is included.
                // The comparison is case-sensitive.
                if (file.EndsWith("Enemies.xml") || file.EndsWith("Objects.xml"))
                    MapObject(XElement.Load(file), file);
            }
        }

        /// <summary>
        /// Labels each direct child element with the text of the most recent preceding comment. The
        /// file name picks which static map receives the labels.
        /// </summary>
        private void MapObject(XElement root, string file)
        {
            // Elements before the first comment are labelled "None", and "None" is added to
            // Dungeons only if a comment actually says it.
            string currentDungeonMapping = "None";
            if (file.EndsWith("Enemies.xml"))
            {
                // Nodes() yields direct children in document order, comments included. Elements
                // nested deeper are not visited.
                foreach (XNode node in root.Nodes())
                {
                    if (node is XComment)
                    {
                        XComment xml = node as XComment;
                        currentDungeonMapping = xml.Value.Trim();
                        if (!Dungeons.Contains(currentDungeonMapping))
                            Dungeons.Add(currentDungeonMapping);
                    }
                    else
                    {
                        XElement child = node as XElement;
                        if (child != null)
                        {
                            // A missing type attribute parses as "0", so such elements are
                            // recorded under type 0.
                            var objType = StringUtils.ParseShort(child.Attribute("type")?.Value ?? "0");
                            ObjectDungeonMap.Add(objType, currentDungeonMapping);
                        }
                    }
                }
            }
            else
            {
                foreach (XNode node in root.Nodes())
                {
                    if (node is XComment)
                    {
                        XComment xml = node as XComment;
                        currentDungeonMapping = xml.Value.Trim();
                        if (!Dungeons.Contains(currentDungeonMapping))
                            Dungeons.Add(currentDungeonMapping);
                    }
                    else
                    {
                        XElement child = node as XElement;
                        if (child != null)
                        {
                            var objType = StringUtils.ParseShort(child.Attribute("type")?.Value ?? "0");
                            TileDungeonMap.Add(objType, currentDungeonMapping);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses data from an xml.
        /// </summary>
        /// <param name="root"></param>
        public void ParseXml(XElement root)
        {
            // The "//" XPath matches descendants anywhere in the document, so every file is
            // scanned for every element kind. Only Light, Title and Filter parsing is limited by
            // the root element name.
            foreach (XElement element in root.XPathSelectElements("//Affix"))
            {
                AffixData data = AffixData.HandleElement(element);

                // The first affix of a group creates the group. Writing it back is what stores a
                // newly created group.
                if (!AffixGroups.TryGetValue(data.Group, out AffixGroup group))
                    group = new AffixGroup();
                group.AddAffix(data);
                AffixGroups[data.Group] = group;
                Affixes[data.Type] = data;
            }

            // HandleObject returns a subclass chosen from the element. SortObject then files it by
            // that subclass's name.
            foreach (XElement element in root.XPathSelectElements("//Object"))
                SortObject(GameObjectData.HandleObject(element));

            foreach (XElement element in root.XPathSelectElements("//Ground"))
            {
                var data = GameObjectData.HandleObject(element);
                // The cast requires HandleObject to return TileData for Ground elements; any other
                // result throws InvalidCastException.
                Tiles[data.Type] = (TileData)data;
            }

            foreach (XElement element in root.XPathSelectElements("//Region"))
            {
                var data = RegionData.HandleElement(element);
                Regions[data.Type] = data;
            }

            foreach (XElement element in root.XPathSelectElements("//Image"))
            {
                var asset = AssetData.HandleElement(element);
                Assets[asset.Name] = asset;
            }

            foreach (XElement element in root.XPathSelectElements("//Challenge"))
            {
                var challenge = ChallengeData.HandleElement(element);
                // Accumulates across all files, so ChallengeCount counts tiers in total, not
                // challenges.
                ChallengeCount += challenge.Tiers;
                Challenges[challenge.Id] = challenge;
            }

            if (root.Name == "Lights")
                foreach (XElement element in root.XPathSelectElements("//Light"))
                {
                    var light = LightData.HandleElement(element);
                    Lights[light.Type] = light;
                    LightIds[light.Id] = light;
                }

            if (root.Name == "Titles")
                foreach (XElement element in root.XPathSelectElements("//Title"))
                {
                    var title = TitleData.HandleElement(element);
                    Titles[title.Type] = title;
                }

            // EmoteFilters and TitleFilters both use Filter elements. The root name decides which
            // table they go to.
            if (root.Name == "EmoteFilters")
                foreach (XElement element in root.XPathSelectElements("//Filter"))
                {
                    FilterData filter = FilterData.HandleElement(element);
                    EmoteFilters[filter.Name] = filter;
                }

            if (root.Name == "TitleFilters")
                foreach (XElement element in root.XPathSelectElements("//Filter"))
                {
                    FilterData filter = FilterData.HandleElement(element);
                    TitleItemFilters[filter.Name] = filter;
                }
        }

        /// <summary>
        /// Stores an asset.
        /// </summary>
        private void ParseAsset(string name, byte[] asset)
        {
            AssetBuffers[name] = asset;
        }

        /// <summary>
        /// Sorts a parsed object into many collections,
        /// also optimizing and speeding up look ups. Other collections also exists
        /// because it makes it easier to index specific objects - for example
        /// "Banners" makes it easier and simpler than "Objects" to obtain banners.
        /// </summary>
        /// <param name="data">Data that has been parsed from an xml</param>
        private void SortObject(GameObjectData data)
        {
            // Routes one parsed object into every table it belongs to. Duplicate numeric types
            // throw, which stops the whole load from the constructor. Repeated string ids simply
            // overwrite.
            ItemData item;

            // Group membership is recorded for every kind of object, items and non-items alike.
            if (!string.IsNullOrEmpty(data.Group))
            {
                if (!Groups.TryGetValue(data.Group, out List<short> list))
                    list = new List<short>();
                list.Add(data.Type);
                Groups[data.Group] = list;
            }

            item = null;
            // Matches the exact runtime class name. A subclass not named here, even one derived
            // from ItemData, falls to the default branch and goes into Objects instead of Items.
            switch (data.GetType().Name)
            {
                case "PetData":
                case "KeyData":
                case "ItemData":
                case "SkinData":
                case "TextileData":
                case "MysteryBoxData":
                case "StatBoosterData":
                    item = (ItemData)data;
                    // Any item reaching this branch with a type already in Items throws. So does
                    // an item whose type was taken earlier by equipment or a banner.
                    if (Items.ContainsKey(item.Type))
                    {
                        Logger.Log("Item", $"Type: {item.Type:X} already parsed!", ConsoleColor.Yellow);
                        throw new Exception($"Type: {item.Type:X} already parsed!");
                    }

                    Items[item.Type] = item;
                    // A repeated id replaces the earlier entry here without error, while a
                    // repeated type throws above.
                    ItemsId[item.Id] = item;

                    if (item.Emote)
                    {
                        Emotes[item.Type] = item;
                        // Lowercasing here is what makes emote command lookups independent of
                        // case.
                        EmoteCommands[item.EmoteCommand.ToLower()] = item;
                        if (!string.IsNullOrEmpty(item.Filter))
                        {
                            if (!EmotesByFilter.TryGetValue(item.Filter, out List<ItemData> itemList))
                                itemList = new List<ItemData>();
                            itemList.Add(item);
                            EmotesByFilter[item.Filter] = itemList;
                        }
                    }

                    if (item.GivesTitle)
                    {
                        // Title items are grouped by the same Filter field that emotes use.
                        if (!TitleItemsByFilter.TryGetValue(item.Filter, out List<ItemData> itemList))
                            itemList = new List<ItemData>();
                        itemList.Add(item);
                        TitleItemsByFilter[item.Filter] = itemList;
                        TitleToItem[item.TitleType] = item.Type;
                    }

                    // Any non-zero price makes the item buyable, negative prices included.
                    if (item.Price != 0)
                        BuyableItems[item.Type] = item;

                    if (data as SkinData is SkinData skin)
                        Skins[skin.Type] = skin;

                    // Adds the item to its essence list, then rescans that list for the highest
                    // cost. For example, costs 5, 12 and 8 give 12. The scan starts at 0, so a
                    // list of only negative costs records 0.
                    if (item.Reward != EssenceReward.None)
                    {
                        if (!EssenceRewards.TryGetValue(item.Reward.EssenceType, out List<ItemData> list))
                            list = new List<ItemData>();
                        list.Add(item);
                        EssenceRewards[item.Reward.EssenceType] = list;
                        short cost = 0;
                        foreach (var reward in list)
                            if (reward.Reward.Cost > cost)
                                cost = reward.Reward.Cost;
                        MaxEssenceCost[item.Reward.EssenceType] = cost;
                    }
                    break;
                // Equipment gets the same item, emote and price handling as the branch above, plus
                // the Equipment tables and the tier tables. Skins is not checked here.
                case "EquipmentData":
                    if (Items.ContainsKey(data.Type))
                    {
                        Logger.Log("Item", $"Type: {data.Type:X} already parsed!", ConsoleColor.Yellow);
                        throw new Exception($"Type: {data.Type:X} already parsed!");
                    }

                    Items[data.Type] = (ItemData)data;
                    ItemsId[data.Id] = (ItemData)data;
                    item = (ItemData)data;

                    if (item.Emote)
                    {
                        Emotes[item.Type] = item;
                        EmoteCommands[item.EmoteCommand.ToLower()] = item;
                        if (!string.IsNullOrEmpty(item.Filter))
                        {
                            if (!EmotesByFilter.TryGetValue(item.Filter, out List<ItemData> itemList))
                                itemList = new List<ItemData>();
                            itemList.Add(item);
                            EmotesByFilter[item.Filter] = itemList;
                        }
                    }

                    if (item.Price != 0)
                        BuyableItems[item.Type] = item;

                    Equipment[data.Type] = (EquipmentData)data;
                    EquipmentId[data.Id] = (EquipmentData)data;
                    // Tier placement depends on SlotType. Equipment whose slot is in none of the
                    // slot arrays is found only through Equipment and Items.
                    SortEquipTier((EquipmentData)data);


                    EquipmentData equipment = (EquipmentData)data;
                    if (equipment.Reward != EssenceReward.None)
                    {
                        if (!EssenceRewards.TryGetValue(equipment.Reward.EssenceType, out List<ItemData> itemList))
                            itemList = new List<ItemData>();
                        itemList.Add(equipment);
                        EssenceRewards[equipment.Reward.EssenceType] = itemList;
                        short cost = 0;
                        foreach (var reward in itemList)
                            if (reward.Reward.Cost > cost)
                                cost = reward.Reward.Cost;
                        MaxEssenceCost[equipment.Reward.EssenceType] = cost;
                    }

                    if (item.GivesTitle)
                    {
                        if (!TitleItemsByFilter.TryGetValue(item.Filter, out List<ItemData> itemList))
                            itemList = new List<ItemData>();
                        itemList.Add(item);
                        TitleItemsByFilter[item.Filter] = itemList;
                        TitleToItem[item.TitleType] = item.Type;
                    }
                    break;
                // Banners are items that are also indexed by Level. A later banner with the same
                // level replaces the earlier one.
                case "BannerData":
                    if (Items.ContainsKey(data.Type))
                    {
                        Logger.Log("Item", $"Type: {data.Type:X} already parsed!", ConsoleColor.Yellow);
                        throw new Exception($"Type: {data.Type:X} already parsed!");
                    }

                    Items[data.Type] = (ItemData)data;
                    ItemsId[data.Id] = (ItemData)data;

                    BannerData banner = (BannerData)data;
                    Banners[banner.Level] = banner;
                    break;
                // Loot bags go into both LootBags and the general object tables.
                case "LootBagData":
                    var bag = (LootBagData)data;
                    LootBags[bag.BagType] = bag;
                    if (Objects.ContainsKey(data.Type))
                    {
                        Logger.Log("Object", $"Type: {data.Type:X} already parsed!", ConsoleColor.Yellow);
                        throw new Exception($"Type: {data.Type:X} already parsed!");
                    }

                    Objects[data.Type] = data;
                    ObjectsId[data.Id] = data;
                    break;
                // Every other object kind ends up here: characters, enemies and anything not
                // matched by name above.
                default:
                    if (Objects.ContainsKey(data.Type))
                    {
                        Logger.Log("Object", $"Type: {data.Type:X} already parsed!", ConsoleColor.Yellow);
                        throw new Exception($"Type: {data.Type:X} already parsed!");
                    }

                    // Uses Add, so a character whose id or type repeats throws even if the other
                    // key is new.
                    if (data is CharacterData)
                    {
                        CharactersIds.Add(data.Id, data);
                        CharactersTypes.Add(data.Type, data);
                    }

                    // Only enemies with a set difficulty and a listed Exp category are indexed for
                    // daily gold. All enemies still reach Objects below.
                    if (data is EnemyData enemy && enemy.Difficulty != "unset" && PossibleExpDailyGold.Contains(enemy.Exp))
                    {
                        // Mirrors the labels in GenerateDailyGoldEnemiesFile. Any unrecognised
                        // string, "Beginner" included, maps to 0.
                        int diff = 0;
                        switch (enemy.Difficulty)
                        {
                            case "Intermediate":
                                diff = 1;
                                break;
                            case "Experienced":
                                diff = 2;
                                break;
                            case "Advanced":
                                diff = 3;
                                break;
                            case "Expert":
                                diff = 4;
                                break;
                            case "Endgame":
                                diff = 5;
                                break;
                            default:
                                diff = 0;
                                break;
                        }

                        // Creates the nested dictionary and list on first use, then writes them
                        // back so new containers are stored.
                        if (!DailyGoldEnemies.TryGetValue(diff, out Dictionary<string, List<EnemyData>> dict))
                            dict = new Dictionary<string, List<EnemyData>>();
                        if (!dict.TryGetValue(enemy.Exp, out var enemies))
                            enemies = new List<EnemyData>();
                        enemies.Add(enemy);
                        dict[enemy.Exp] = enemies;
                        DailyGoldEnemies[diff] = dict;
                    }

                    Objects[data.Type] = data;
                    ObjectsId[data.Id] = data;
                    break;
            }
        }

        /// <summary>
        /// Sorts equips into tier dictionaries with their key being based off
        /// what SlotType key they have, simplifying lookups of equipment by tier.
        /// </summary>
        /// <param name="equip">the equip we are trying to map out correctly</param>
        private void SortEquipTier(EquipmentData equip)
        {
            // Each category is checked on its own. For example, a Bow of tier 5 is appended to
            // WeaponTiers[5], and a new list is created for that tier if needed.
            if (WeaponSlots.Contains(equip.SlotType)) //weapon slot type
            {
                if (!WeaponTiers.ContainsKey(equip.Tier))
                    WeaponTiers[equip.Tier] = new List<EquipmentData>();
                WeaponTiers[equip.Tier].Add(equip);
            }

            if (AbilitySlots.Contains(equip.SlotType)) //ability slot type
            {
                if (!AbilityTiers.ContainsKey(equip.Tier))
                    AbilityTiers[equip.Tier] = new List<EquipmentData>();
                AbilityTiers[equip.Tier].Add(equip);
            }

            if (ArmorSlots.Contains(equip.SlotType)) //armor slot type
            {
                if (!ArmorTiers.ContainsKey(equip.Tier))
                    ArmorTiers[equip.Tier] = new List<EquipmentData>();
                ArmorTiers[equip.Tier].Add(equip);
            }

            if (AccessorySlots.Contains(equip.SlotType)) //accessory slot type
            {
                if (!AccessoryTiers.ContainsKey(equip.Tier))
                    AccessoryTiers[equip.Tier] = new List<EquipmentData>();
                AccessoryTiers[equip.Tier].Add(equip);
            }
        }

        /// <summary>
        /// Generates a Hallucinating Group which is used serverside to create an illusion for players
        /// and generates an assortment of objects that will appear randomly.
        /// </summary>
        public void GenerateHallucinatingGroup()
        {
            // A snapshot of enemies plus objects whose Class is "StaticObject". Objects added
            // after this call are not included.
            Hallucinating = Objects.Values.Where(a => a is EnemyData || a.Class == "StaticObject").ToArray();
        }
        #endregion

        #region Getter Methods

        [GameThreadSafe]
        public static AffixData GetAffixFromGroups(SlotType slotType, params string[] groups)
        {
            // Returns null when there are no groups, or only one group that is null or empty.
            if (groups == null || groups.Length == 0 || (groups.Length == 1 && string.IsNullOrEmpty(groups[0])))
                return null;
            // Building, caching and drawing all happen under one lock, so concurrent callers take
            // turns.
            lock (Shared.AffixesLock)
            {
                // The key is built from the slot name and the group names joined without
                // separators. For example, Staff with "Fire" and "Ice" hashes "StaffFireIce".
                // Listing the same groups in another order creates a separate cache entry.
                int hash = $"{slotType}{string.Join("", groups)}".GetHashCode();

                if (!Shared.AffixWeights.TryGetValue(hash, out var selector))
                {
                    selector = new DynamicRandomSelector<AffixData>();
                    foreach (string s in groups)
                    {
                        // A group name missing from AffixGroups throws KeyNotFoundException.
                        var group = Shared.AffixGroups[s];
                        // If any group has no affixes for this slot, the method returns null
                        // before caching, so the next call with the same arguments tries to build
                        // the selector again.
                        if (!group.AffixesBySlot.ContainsKey(slotType))
                            return null;
                        foreach (var affix in group.AffixesBySlot[slotType].Affixes)
                            selector.Add(affix, affix.Weight);
                    }

                    // Build runs once, after all affixes are added and before the selector is
                    // cached.
                    selector.Build();
                    Shared.AffixWeights[hash] = selector;
                }

                // A selector with no affixes is still cached and returns null on every call.
                if (selector.Count() == 0)
                    return null;
                return selector.SelectRandomItem();
            }
        }

        /// <summary>
        /// Checks item ids before object ids, both ignoring case. Returns -1 when neither table has
        /// the id, which is also the key of the blank item in Items.
        /// </summary>
        [GameThreadSafe]
        public short ConvertIdToType(string id)
        {
            if (ItemsId.TryGetValue(id, out ItemData itemData))
                return itemData.Type;
            if (ObjectsId.TryGetValue(id, out GameObjectData objectData))
                return objectData.Type;

            return -1;
        }
        #endregion
    }
}
