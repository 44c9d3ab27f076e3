using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using JalbeVia.Data.Containers;
using JalbeVia.Data.Entities;
using JalbeVia.Data.Items;
using JalbeVia.Data.Map;
using JalbeVia.Data.Map.Activatable;
using JalbeVia.Tools;

namespace JalbeVia.Data
{
    /// <summary>
    /// Base definition of every object read from an Object or Ground element of the game XML.
    /// HandleObject picks the data class: a Ground element is a TileData, and an Object element
    /// is chosen by its Class element ("Item" gives ItemData, "Enemy" EnemyData, "Portal"
    /// ActivatableObjectData and so on); any other Class is a map object, StaticObjectData.
    /// Parse then fills the fields; a missing optional element keeps its default. An instance
    /// made without Parse (such as the blank item) has empty lists and texts.
    /// </summary>
    public class GameObjectData
    {
        /// <summary>
        /// Data class of each Class name. The client makes the object class named by Class, so
        /// every client class that reads more than the base fields is listed here.
        /// </summary>
        private static readonly Dictionary<string, Type> DataTypes = new Dictionary<string, Type>
        {
            {"Item", typeof(ItemData)},
            {"Equipment", typeof(EquipmentData)},
            {"Skin", typeof(SkinData)},
            {"Pet", typeof(PetData)},
            {"Key", typeof(KeyData)},
            {"Textile", typeof(TextileData)},
            {"MysteryBox", typeof(MysteryBoxData)},
            {"StatBooster", typeof(StatBoosterData)},
            {"Banner", typeof(BannerData)},
            {"Container", typeof(ContainerData)},
            {"LootBag", typeof(LootBagData)},
            {"Character", typeof(CharacterData)},
            {"Player", typeof(CharacterData)},
            {"Enemy", typeof(EnemyData)},
            {"Entity", typeof(EntityData)},
            {"Projectile", typeof(ProjectileData)},
            {"Tile", typeof(TileData)},
            {"StaticObject", typeof(StaticObjectData)},
            {"StaticObjectFlat", typeof(StaticObjectData)},
            {"Object3d", typeof(Object3dData)},
            {"ActivatableObject", typeof(ActivatableObjectData)},
            {"BannerDisplay", typeof(ActivatableObjectData)},
            {"BuyGold", typeof(ActivatableObjectData)},
            {"BuyPlatinum", typeof(ActivatableObjectData)},
            {"BuyableItem", typeof(ActivatableObjectData)},
            {"ChangeCharacter", typeof(ActivatableObjectData)},
            {"ChangeName", typeof(ActivatableObjectData)},
            {"CharacterSlot", typeof(ActivatableObjectData)},
            {"CreateCharacter", typeof(ActivatableObjectData)},
            {"CreateGuild", typeof(ActivatableObjectData)},
            {"DailyGold", typeof(ActivatableObjectData)},
            {"DeathDisplay", typeof(ActivatableObjectData)},
            {"EssenceExchange", typeof(ActivatableObjectData)},
            {"Grave", typeof(ActivatableObjectData)},
            {"GuildList", typeof(ActivatableObjectData)},
            {"LootShrine", typeof(ActivatableObjectData)},
            {"Portal", typeof(ActivatableObjectData)},
            {"SelectCharacter", typeof(ActivatableObjectData)},
        };

        public short Type;
        public string Id;
        /// <summary>
        /// The Class element as written, for example "StaticObject"; the client makes the object
        /// class of that name.
        /// </summary>
        public string Class;
        public string Group;
        public string DisplayId;
        public string Description;

        /// <summary>
        /// Sprite sheet name and frame index of the object's still sprite.
        /// </summary>
        public string File = "";
        public int Index;
        /// <summary>
        /// Animated sprite descriptions, one per Texture element; empty for a still sprite.
        /// </summary>
        public TextureDesc[] Textures = Array.Empty<TextureDesc>();
        public LightDesc[] Lights = Array.Empty<LightDesc>();
        public SoundEffectData[] SoundEffects = Array.Empty<SoundEffectData>();
        /// <summary>
        /// Name of the particle effect shown on the object; empty for none.
        /// </summary>
        public string Effect = "";
        public float Size = 1;
        /// <summary>
        /// Height of the drawn object in tiles, used to place text above it.
        /// </summary>
        public float ObjectHeight = 1;
        /// <summary>
        /// Height above the ground.
        /// </summary>
        public float Z;
        public bool NoShadow;
        /// <summary>
        /// The object does not sink into tiles that sink other objects (water and the like).
        /// </summary>
        public bool NoSink;

        /// <summary>
        /// Type as four upper-case hex digits, for example 0x0A15 gives "0A15".
        /// </summary>
        public string TypeHex => ((ushort)Type).ToString("X4");

        /// <summary>
        /// Builds the data class for the element and parses the element into it.
        /// </summary>
        public static GameObjectData HandleObject(XElement element)
        {
            var className = ElementValue(element, "Class", "StaticObject");
            Type type;
            if (element.Name == "Ground")
                type = typeof(TileData);
            else if (!DataTypes.TryGetValue(className, out type))
                type = typeof(StaticObjectData);

            var data = (GameObjectData)Activator.CreateInstance(type);
            data.Parse(element);
            return data;
        }

        public virtual void Parse(XElement element)
        {
            Type = StringUtils.ParseShort(AttributeValue(element, "type", "0"));
            Id = AttributeValue(element, "id", "");
            Class = ElementValue(element, "Class", "StaticObject");
            Group = ElementValue(element, "Group", "");
            DisplayId = ElementValue(element, "DisplayId", Id);
            Description = ElementValue(element, "Description", "");
            File = ElementValue(element, "File", "");
            Index = ParseInt(ElementValue(element, "Index", "0"));
            Textures = element.Elements("Texture").Select(TextureDesc.Handle).ToArray();
            Lights = element.Elements("Light").Select(LightDesc.Handle).ToArray();
            SoundEffects = element.Elements("Sound").Select(SoundEffectData.Handle).ToArray();
            Effect = ElementValue(element, "Effect", "");
            Size = ParseFloat(ElementValue(element, "Size", "1"));
            ObjectHeight = ParseFloat(ElementValue(element, "ObjectHeight", "1"));
            Z = ParseFloat(ElementValue(element, "Z", "0"));
            NoShadow = ElementExists(element, "NoShadow");
            NoSink = ElementExists(element, "NoSink");
        }

        /// <summary>
        /// Drawn size of the object, 1 being one tile.
        /// </summary>
        public float GetSize() => Size;

        /// <summary>
        /// Reads a whole number, hex when it starts with "0x".
        /// </summary>
        protected static int ParseInt(string value)
        {
            value = value.Trim();
            if (value.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                return int.Parse(value.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return int.Parse(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads a number written with a '.' decimal point, whatever the machine's culture.
        /// </summary>
        protected static float ParseFloat(string value)
        {
            return float.Parse(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// True when the element has a direct child of that name, whatever its content.
        /// </summary>
        protected static bool ElementExists(XElement element, string name)
        {
            return element.Element(name) != null;
        }

        /// <summary>
        /// The text of the named direct child, or the default when there is no such child.
        /// </summary>
        protected static string ElementValue(XElement element, string name, string defaultValue)
        {
            var child = element.Element(name);
            return child == null ? defaultValue : child.Value;
        }

        /// <summary>
        /// The named attribute's text, or the default when the element or attribute is missing.
        /// </summary>
        protected static string AttributeValue(XElement element, string name, string defaultValue)
        {
            var attribute = element?.Attribute(name);
            return attribute == null ? defaultValue : attribute.Value;
        }
    }
}
