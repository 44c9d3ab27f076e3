/*
 * Keeps the eight item slots of a container object in the game world, updated from stats. Each
 * Inventory0 to Inventory7 stat replaces one slot with a new Item built from the stat's value,
 * after the base class has handled the stat. Once the base class has processed the object
 * description, the anchor point is set from the sprite height. LootBag builds on this and also
 * shrinks the sprite and gives it its own sound when added.
 */
using Microsoft.Xna.Framework;
using FensaLia.Data;
using FensaLia.Networking.Packets.Servers;

namespace FensaLia.Main.Src.GameObjects
{
    public class Container : GameObject
    {
        /// <summary>
        /// The slots begin as Item.Blank, so a slot that no stat has set yet is blank rather than
        /// null.
        /// </summary>
        public Item[] items = new Item[]{ Item.Blank, Item.Blank , Item.Blank, Item.Blank, Item.Blank, Item.Blank, Item.Blank, Item.Blank  };
        
        public override void processStat(Stat stat, bool first)
        {
            // The base class processes the stat first, so shared object stats are handled before
            // the inventory slots.
            base.processStat(stat, first);

            switch (stat.type)
            {
                case StatsType.Inventory0:
                    items[0] = new Item(stat.value);
                    break;
                case StatsType.Inventory1:
                    items[1] = new Item(stat.value);
                    break;
                case StatsType.Inventory2:
                    items[2] = new Item(stat.value);
                    break;
                case StatsType.Inventory3:
                    items[3] = new Item(stat.value);
                    break;
                case StatsType.Inventory4:
                    items[4] = new Item(stat.value);
                    break;
                case StatsType.Inventory5:
                    items[5] = new Item(stat.value);
                    break;
                case StatsType.Inventory6:
                    items[6] = new Item(stat.value);
                    break;
                case StatsType.Inventory7:
                    items[7] = new Item(stat.value);
                    break;
            }
        }

        public override void proccessDesc(ObjStruct desc)
        {
            base.proccessDesc(desc);
            // Horizontally centred; vertically the anchor sits 4 texture pixels above the bottom
            // edge, for example src.Height 32 gives 1 - 4/32 = 0.875.
            anchorPoint = new Vector2(0.5f, 1f - 4f / src.Height);
        }
    }

    public class LootBag : Container
    {
        public override void proccessDesc(ObjStruct desc)
        {
            base.proccessDesc(desc);

            // Drawn at 80% of its normal size.
            this.scale = new Vector2(0.8f);
            this.sfx_onAdd = getSound("lootbag");
        }
    }
}
