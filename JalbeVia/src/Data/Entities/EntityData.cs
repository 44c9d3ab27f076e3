/*
 * Parses the fields shared by characters and enemies, after GameObjectData's own parsing. It
 * splits the parsed projectile descriptions into plain projectiles and bombs, and the index
 * accessors read from these two arrays.
 */
#region

using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using JalbeVia.Structures;

#endregion

namespace JalbeVia.Data.Entities
{
    public class EntityData : GameObjectData, IProjectileHolder
    {
        public byte Armor;
        public bool Quest;
        public bool Npc;
        public bool NoFlip;
        public bool NoChat;
        public bool NoBubble;
        public ProjDesc[] Projectiles;
        public ProjBombDesc[] Bombs;

        /// <summary>
        /// No range check is done here, so an index outside Projectiles throws
        /// IndexOutOfRangeException, and so does GetBomb for Bombs.
        /// </summary>
        public ProjDesc GetProjectile(int index)
        {
            return Projectiles[index];
        }

        public ProjBombDesc GetBomb(int index)
        {
            return Bombs[index];
        }

        public override void Parse(XElement element)
        {
            base.Parse(element);
            // The field initializer also gives 100, so MaxHealth is 100 both before Parse and when
            // Health is absent.
            MaxHealth = int.Parse(ElementValue(element, "Health", "100"),
                CultureInfo.InvariantCulture);
            // byte.Parse only accepts 0 to 255, so a larger Armor throws OverflowException.
            Armor = byte.Parse(ElementValue(element, "Armor", "0"), CultureInfo.InvariantCulture);
            Quest = element.Element("Quest") != null;
            Npc = ElementExists(element, "Npc");
            NoFlip = ElementExists(element, "NoFlip");
            NoChat = ElementExists(element, "NoChat");
            NoBubble = ElementExists(element, "NoBubble");
            // This query is lazy, so each of the two uses below runs HandleProjectile over every
            // Projectile element again. Projectiles and Bombs therefore come from separate passes.
            var projectiles = element
                .Elements("Projectile")
                .Select(ProjDesc.HandleProjectile);

            // The type test splits each description into exactly one of the two arrays.
            Projectiles = projectiles.Where(a => !(a is ProjBombDesc)).ToArray();

            Bombs = projectiles.Where(a => a is ProjBombDesc)
                .Select(a => a as ProjBombDesc).ToArray();
        }
        public int MaxHealth = 100;
    }
}
