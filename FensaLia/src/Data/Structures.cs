/*
 * Defines the definition records read from the XML game data, plus a reflection factory that picks
 * a record class by a handle string. Create scans the ObjStruct-derived types of the running
 * assembly, creates each one to read its handles value, and returns a new instance of the first
 * match, or a plain ObjStruct if none matches. Create only constructs the object; Parse must then
 * be called to fill it. Each subclass calls base.Parse before reading its own elements, so the
 * base's required elements apply to every kind. Type codes and file indexes are hexadecimal, stats
 * are decimal, and fractional values go through parseDouble.
 */
using FensaLia.Main.Engine.Concurrent;
using FensaLia.Main.Engine.Textures;
using FensaLia.Main.Src;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using static FensaLia.Data.DataLibrary;
using static System.Net.Mime.MediaTypeNames;

namespace FensaLia.Data
{
    public class ObjStruct
    {
        public short Type;
        public string Id;
        public string Description = "";
        public double Size = 1;

        public string Class;

        /// <summary>
        /// File, from the Image file we're in.
        /// </summary>
        public string File;

        /// <summary>
        /// Index of the File.
        /// </summary>
        public int Index;

        public string AddSfx = "";

        public string RemoveSfx = "";

        /// <summary>
        /// Builds the value digit by digit, so the result does not depend on the current culture's
        /// decimal separator. Example "12.5": the integer part reversed is "21", which gives 2·1 +
        /// 1·10 = 12, and the fraction adds 5·0.1 for 12.5. A non-digit character adds 0, so a
        /// minus sign is ignored and "-3" yields 3. Text after a second dot is not read.
        /// </summary>
        public static double parseDouble(string str)
        {
            double result = 0.0;
            string[] whole = str.Split(new char[]
            {
                '.'
            });
            // An empty integer part, as in ".5", leaves this part at 0.
            if (whole[0] != "")
            {
                char[] cc = whole[0].ToCharArray();
                Array.Reverse(cc);
                for (int i = 0; i < cc.Length; i++)
                {
                    int c = 0;
                    Int32.TryParse(cc[i].ToString(), out c);
                    result += (double)c * Math.Pow(10.0, (double)i);
                }
            }
            if (whole.Length > 1 && whole[1] != "")
            {
                char[] cc = whole[1].ToCharArray();
                for (int i = 0; i < cc.Length; i++)
                {
                    int c = 0;
                    Int32.TryParse(cc[i].ToString(), out c);
                    result += (double)c * Math.Pow(10.0, (double)(-(double)(i + 1)));
                }
            }
            return result;
        }

        /// <summary>
        /// GetStructType compares this value with the handle passed to Create. The base returns an
        /// empty string.
        /// </summary>
        public virtual string handles
        {
            get
            {
                return "";
            }
        }

        public virtual void Parse(XElement elem)
        {
            // Class, the type and id attributes, File and FileIndex are required; if one is
            // missing, reading .Value throws NullReferenceException.
            Class = elem.Element("Class").Value;
            // Type is hexadecimal, so "1a" gives 26. Under the hex style a value such as "ffff"
            // parses as the two's-complement -1.
            Type = Int16.Parse(elem.Attribute("type").Value, NumberStyles.HexNumber);
            Id = elem.Attribute("id").Value;
            File = elem.Element("File").Value;
            Index = Int32.Parse(elem.Element("FileIndex").Value, NumberStyles.HexNumber);
            // Description exists for when someone wants it
            if (elem.Element("Description") != null)
                Description = elem.Element("Description").Value;
            if (elem.Element("Size") != null)
                Size = parseDouble(elem.Element("Size").Value);
            if (elem.Element("AddSfx") != null)
                AddSfx = elem.Element("AddSfx").Value;
            if (elem.Element("RemoveSfx") != null)
                RemoveSfx = elem.Element("RemoveSfx").Value;
        }

        /// <summary>
        /// Creates a throwaway instance of every candidate type on each call, so each ObjStruct
        /// subclass needs a public parameterless constructor. The first match in GetTypes order
        /// wins.
        /// </summary>
        private static Type GetStructType(string handle)
        {
            foreach (var t in types)
            {
                if ((Activator.CreateInstance(t) as ObjStruct).handles == handle)
                {
                    return t;
                }
            }
            return typeof(ObjStruct);
        }

        public static ObjStruct Create(string handle)
        {
            Type strct = GetStructType(handle);
            return Activator.CreateInstance(strct) as ObjStruct;
        }

        /// <summary>
        /// This is declared before types because static fields initialise in text order, and the
        /// filter lambda reads tObj while types is being built. If the two were swapped, tObj would
        /// still be null at that point.
        /// </summary>
        static Type tObj = typeof(ObjStruct);
        /// <summary>
        /// The array includes ObjStruct itself, whose empty handle matches Create("").
        /// </summary>
        static Type[] types = Assembly.GetExecutingAssembly().GetTypes().Where(t => tObj.IsAssignableFrom(t)).ToArray();
    }

    public class ProjStruct : ObjStruct
    {
        public uint hitColor;
        public bool spins;
        public int angleFix;

        public override string handles => "Projectile";

        public override void Parse(XElement elem)
        {
            base.Parse(elem);
            // HitColor is required and hexadecimal.
            hitColor = UInt32.Parse(elem.Element("HitColor").Value,
                NumberStyles.HexNumber);
            // Presence flag: any Spins element turns spinning on, whatever its content.
            spins = elem.Element("Spins") != null;
            if (elem.Element("AngleFix") != null)
                angleFix = Int32.Parse(elem.Element("AngleFix").Value);
        }
    }

    public class ProjInfo
    {
        public string Id = "";
        public double Speed = 1;
        public double Lifetime = 1;
        public byte Path;
        public double Size = 1;
        public bool IgnoreEntity;
        public bool IgnoreTerrain;
        public short MinDamage;
        public short MaxDamage;
        public AddEffect[] Effects = new AddEffect[0];

        /// <summary>
        /// Range = speed * lifetime. duh
        /// </summary>
        public double Range
        {
            get
            {
                // Example: speed 2 and lifetime 3 give a range of 6.
                return Speed * Lifetime;
            }
        }

        public static ProjInfo Parse(XElement elem)
        {
            ProjInfo projInfo = new ProjInfo();
            // The id attribute is required.
            projInfo.Id = elem.Attribute("id").Value;
            // default to 1
            if (elem.Element("Speed") != null)
                projInfo.Speed = (ObjStruct.parseDouble(elem.Element("Speed").Value));
            // default to 1
            if (elem.Element("Lifetime") != null)
                projInfo.Lifetime = (ObjStruct.parseDouble(elem.Element("Lifetime").Value));
            // default to 0
            if (elem.Element("Path") != null)
                projInfo.Path = Byte.Parse(elem.Element("Path").Value);
            // default to 1 (normal)
            if (elem.Element("Size") != null)
                projInfo.Size = (ObjStruct.parseDouble(elem.Element("Size").Value));
            // default to false
            if (elem.Element("IgnoreEntity") != null)
                projInfo.IgnoreEntity = elem.Element("IgnoreEntity") != null;
            // default to false
            if (elem.Element("IgnoreTerrain") != null)
                projInfo.IgnoreTerrain = elem.Element("IgnoreTerrain") != null;
            // default to 0 (none)
            if (elem.Element("MinDamage") != null)
            {
                // MaxDamage copies MinDamage, so a projectile with only MinDamage 10 deals 10 to
                // 10. The MaxDamage element, read next, overrides this copy.
                projInfo.MinDamage = Int16.Parse(elem.Element("MinDamage").Value);
                projInfo.MaxDamage = projInfo.MinDamage;
            }
            // default to minDamage or 0
            if (elem.Element("MaxDamage") != null)
                projInfo.MaxDamage = Int16.Parse(elem.Element("MaxDamage").Value);
            List<AddEffect> efs = new List<AddEffect>();
            // Each StatusEffect element becomes one AddEffect, in document order.
            foreach (XElement i in elem.Elements("StatusEffect"))
            {
                efs.Add(new AddEffect(i));
            }
            projInfo.Effects = efs.ToArray();
            return projInfo;
        }
    }

    public class EntityStruct : ObjStruct
    {
        public int MaxHealth;
        public byte Armor;
        public bool Quest;
        public string HitSfx = "";

        public override string handles => "Entity";

        public override void Parse(XElement elem)
        {
            base.Parse(elem);
            // Health and Armor are optional and stay 0 when absent. Armor must be 0 to 255.
            if (elem.Element("Health") != null)
            {
                MaxHealth = Int32.Parse(elem.Element("Health").Value);
            }
            if (elem.Element("Armor") != null)
            {
                Armor = Byte.Parse(elem.Element("Armor").Value);
            }
            // Quest is a presence flag.
            Quest = elem.Element("Quest") != null;
            List<ProjInfo> info = new List<ProjInfo>();
            // Each Projectile element becomes one ProjInfo, kept in document order.
            foreach (XElement el in elem.Elements("Projectile"))
            {
                info.Add(ProjInfo.Parse(el));
            }
            Projectiles = info.ToArray();
            // Entities without a HitSfx element get "hurt-0".
            if (elem.Element("HitSfx") == null)
            {
                HitSfx = "hurt-0";
            }
            else
            {
                HitSfx = elem.Element("HitSfx").Value;
            }
        }

        /// <summary>
        /// Starts as an empty array, so an unparsed record has no projectiles rather than null.
        /// </summary>
        public ProjInfo[] Projectiles = new ProjInfo[0];
    }

    public class EnemyStruct : EntityStruct
    {
        public int Exp;
        public int Level = 20; // default to 20
        public Texture[] Textures;
        public bool NoFlip = false;

        public override string handles => "Enemy";

        public override void Parse(XElement elem)
        {
            base.Parse(elem);
            if (elem.Element("Exp") != null)
            {
                Exp = Int32.Parse(elem.Element("Exp").Value);
            }
            if (elem.Element("Level") != null)
            {
                Level = Int32.Parse(elem.Element("Level").Value);
            }
            // NoFlip is a presence flag.
            NoFlip = elem.Element("NoFlip") != null;
            XElement[] texturexml = elem.Elements("Texture")
                .ToArray();
            // Each Texture element becomes one Texture, in order.
            Textures = new Texture[texturexml.Length];
            for (int i = 0; i < texturexml.Length; i++)
            {
                XElement el = texturexml[i];
                Textures[i] = new Texture(el);
            }
        }
    }

    public struct Texture
    {
        public int[] FPS;
        public int[] Indexes;

        public Texture(params int[] Indexes)
        {
            this.Indexes = Indexes;
            // 400 is the default frame timing, used when no fps values are given.
            FPS = new int[] { 400 };
        }

        public Texture(XElement elem)
        {
            // The fps values are decimal, while the frame indexes in the element body are
            // hexadecimal.
            if (elem.Attribute("fps") != null)
                FPS = elem.Attribute("fps")
                    .Value.componentsSplitByComma((a) => Int32.Parse(a));
            else
                FPS = new int[] { 400 };
            Indexes = elem.Value.componentsSplitByComma((c) => Int32.Parse(c, NumberStyles.HexNumber));
        }
    }

    public class CharacterStruct : EntityStruct
    {
        public SlotType[] SlotTypes;
        public int Difficulty = 1;
        public byte Speed_max;
        public byte Dexterity_max;
        public byte Armor_max;
        public byte Attack_max;
        public byte Vitality_max;
        public byte Wisdom_max;
        public string UnlockText = "";
        public short MaxMana_max;
        public int MaxHealth_max;
        public string FireSfx = "";

        public override string handles => "Character";

        public override void Parse(XElement elem)
        {
            base.Parse(elem);
            // Multiplies FileIndex by 15, so 2 becomes 30. This must follow base.Parse, which is
            // what sets Index.
            Index *= 15;
            // SlotTypes, Equips and Unlock are required for characters.
            SlotTypes = elem.Element("SlotTypes").Value
                .componentsSplitByComma((s) => (SlotType)Byte.Parse(s));
            List<int> equ = elem.Element("Equips").Value
                .componentsSplitByCommaHex().ToList();
            for (int i = 0; i < 8; i++)
            {
                equ.Add(-1);
            }
            // Difficulty stays 1 when the element is absent.
            if (elem.Element("Difficulty") != null)
                Difficulty = Int32.Parse(elem.Element("Difficulty").Value);
            UnlockText = elem.Element("Unlock").Value;
            // Each Stat element needs type, max and growth attributes and an integer body. All of
            // these are parsed, even though only max is stored.
            foreach (XElement el in elem.Elements("Stat"))
            {
                string t = el.Attribute("type").Value;
                int max = Int32.Parse(el.Attribute("max").Value);
                int val = Int32.Parse(el.Value);
                var val2 = el.Attribute("growth").Value.componentsSplitByCommaByte();
                // Unknown stat types are ignored. Casting max to byte or short keeps only the low
                // bits, so values must fit those types.
                switch (t)
                {
                    case "Spd":
                        Speed_max = (byte)max;
                        break;
                    case "Dex":
                        Dexterity_max = (byte)max;
                        break;
                    case "Att":
                        Attack_max = (byte)max;
                        break;
                    case "Arm":
                        Armor_max = (byte)max;
                        break;
                    case "Wis":
                        Wisdom_max = (byte)max;
                        break;
                    case "Vit":
                        Vitality_max = (byte)max;
                        break;
                    case "Health":
                        MaxHealth_max = max;
                        break;
                    case "Mana":
                        MaxMana_max = (short)max;
                        break;
                }
                // These lines run once per Stat element, so a character with no Stat elements
                // keeps the HitSfx set by EntityStruct.Parse.
                HitSfx = "player-hurt";
                if (elem.Element("FireSfx") != null)
                {
                    FireSfx = elem.Element("FireSfx").Value;
                }
            }
        }
    }
}
