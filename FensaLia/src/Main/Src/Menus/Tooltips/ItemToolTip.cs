/*
 * Builds an item's tooltip as a vertical flow of nodes. It starts with an icon and a name that
 * shrinks to fit. Mystery boxes then get a grid of their possible contents; other items get a
 * description followed by stat, weapon, flag and hint rows. Layout is incremental: addTitle,
 * addLabel, addContent and addMysteryGraphic each place their node relative to lastAdded and its
 * size from lastSize, so rows appear in the order the constructor calls them and reordering the
 * calls reorders the tooltip. Every offset, including the left margin, is a fraction of the
 * tooltip height.
 */
using FensaLia.Data;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Src.CustomNodes;
using FensaLia.Main.Src.GameObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FensaLia.Main.Src.Menus.Tooltips
{
    public class ItemToolTip : ToolTip
    {
        /// <summary>
        /// Height and width of lastAdded for the three node kinds the helpers create. Any other
        /// kind, or no element yet, yields zero, so the next row would be placed at lastAdded's
        /// position plus only the fixed gap.
        /// </summary>
        private Vector2 lastSize
        {
            get
            {
                if (lastAdded != null)
                {
                    if (lastAdded is LabelNode)
                    {
                        return (lastAdded as LabelNode).size;
                    }
                    else if (lastAdded is ParagraphNode)
                    {
                        return (lastAdded as ParagraphNode).size;
                    }
                    else if (lastAdded is GameObjectNode)
                    {
                        return (lastAdded as GameObjectNode).size;
                    }
                }
                return Vector2.Zero;
            }
        }

        /// <summary>
        /// owns only decides whether the "Double Tap To Use" hint is added for consumables.
        /// </summary>
        public ItemToolTip(Item item, Vector2 size, bool owns = true) : base(size)
        {
            ItemStruct str = item.Struct;

            ItemNode iNode = new ItemNode(item, SlotType.generic);
            // Scales the icon so its drawn height is 12% of the tooltip height; for example, a
            // 500-high tooltip and a 50-pixel source give a scale of 1.2.
            iNode.scale = new Vector2(size.Y * 0.12f / iNode.src.Height);
            iNode.position = new Vector2(size.X / 2, size.Y * 0.1f);
            addElement(iNode);

            LabelNode title = new LabelNode();
            title.bold = true;
            title.text = str.Id;
            title.textSize = size.Y * 0.06f;
            // The name starts at 6% of the height and the text size drops by one until the name
            // fits in 90% of the width; each pass re-measures title.size.
            while(title.size.X > size.X  * 0.9f)
            {
                title.textSize--;
            }
            title.position = new Vector2(size.X / 2, size.Y * 0.2f);
            addElement(title);

            if (str is MysteryBoxStruct)
            {
                createMysteryBox(str as MysteryBoxStruct, owns);
            }
            else
            {
                ParagraphNode desc = new ParagraphNode();
                desc.textSize = size.Y * 0.04f;
                desc.paragraphWidth = size.X * 0.9f;
                desc.vAlign = VerticalAlignment.Center;
                desc.text = str.Description;
                // Adds half the measured height because the paragraph is vertically centred, which
                // puts its top edge at 27% of the tooltip height.
                desc.position = new Vector2(size.X / 2, size.Y * 0.27f + desc.size.Y / 2);
                addElement(desc);

                if (str.StatIncrease.Count > 0)
                {
                    // Consumables other than pets list their stat changes as on use; everything
                    // else, pets included, lists them as on equip.
                    addTitle(str.Consumable && !(str is PetStruct) ? "On Use:" : "On Equip:");
                    foreach (KeyValuePair<PlayerStat, int> kvp in str.StatIncrease.ToArray())
                    {
                        bool isPositive = kvp.Value > 0;
                        // The sign is chosen separately and the magnitude is printed with
                        // Math.Abs, so -3 shows as "-3" in red and 5 as "+5" in green.
                        addContent($"{(isPositive ? "+" : "-")}{Math.Abs(kvp.Value)} {kvp.Key}", isPositive ? new Color(0, 255, 0) : new Color(255, 0, 0));
                    }
                }
                if(str is EquipmentStruct)
                {
                    EquipmentStruct eq = str as EquipmentStruct;
                    if(eq.Projectiles.Length > 0)
                    {
                        // Only the first projectile entry feeds the damage, range and on-hit rows.
                        ProjInfo proj = eq.Projectiles[0];
                        addLabel("Damage:", proj.MinDamage == proj.MaxDamage ? $"{proj.MinDamage}" : $"{proj.MinDamage} - {proj.MaxDamage}");
                        // Range is lifetime times speed, truncated to one decimal: 0.5 and 15.37
                        // give 7.685, which floors to 76 tenths and shows as "7.6".
                        addLabel("Range:", (Math.Floor(proj.Lifetime * proj.Speed * 10)/10));
                        if (proj.Effects.Length > 0)
                        {
                            addTitle("On Hit:");
                            for (int i = 0; i < proj.Effects.Length; i++)
                            {
                                AddEffect eff = proj.Effects[i];
                                // Each row reads like "Area <effect> by <amount> for <seconds>
                                // sec". The area prefix is dropped for self-targeted effects, "by"
                                // appears only for positive amounts, and Time is divided by 1000,
                                // so 2500 shows as 2.5 sec.
                                addContent($"{(eff.Area != TargetArea.Self ? "Area " : "")}{(Effects)eff.Effect}{(eff.Amount > 0 ? $" by {eff.Amount}" : "")} for {eff.Time / 1000d} sec", Color.White);
                            }
                        }
                    }
                    if (eq.NumProj > 1)
                    {
                        addLabel("Shots:", eq.NumProj);
                    }
                    if (eq.ManaCost > 0)
                    {
                        addLabel("Mana Cost:", eq.ManaCost);
                    }
                    if (eq.HealthCost > 0)
                    {
                        addLabel("Health Cost:", eq.HealthCost + "%");
                    }
                    if(eq.Value > 0)
                    {
                        SlotType type = (SlotType)eq.SlotType;
                        // A positive Value is shown, as a heal amount, only for the mortar slot
                        // type.
                        if(type == SlotType.mortar)
                        {
                            addLabel("Heal Amount:", eq.Value);
                        }
                    }
                    if(eq.RateOfFire != 1)
                    {
                        // Shown only when it differs from 1, as a whole percentage: 1.25 becomes
                        // "125%" and 0.8 becomes "80%".
                        addLabel("Rate of Fire:", $"{(int)(eq.RateOfFire * 100)}%");
                    }
                    if(eq.Effects.Length > 0)
                    {
                        addTitle("On Activate:");
                        for (int i = 0; i < eq.Effects.Length; i++)
                        {
                            AddEffect eff = eq.Effects[i];
                            addContent($"{(eff.Area != TargetArea.Self ? "Area " : "")}{(Effects)eff.Effect}{(eff.Amount > 0 ? $" by {eff.Amount}" : "")} for {eff.Time / 1000d} sec", Color.White);
                        }
                    }
                    // Positive tiers print as numbers, -1 prints "UT", and any other value,
                    // including 0, prints "S".
                    addLabel("Tier:", eq.Tier > 0 ? eq.Tier.ToString() : (eq.Tier == -1 ? "UT" : "S"));
                    if (eq.Reanimates)
                    {
                        addTitle("Reanimates");
                    }
                }

                if (str.RestoreHP > 0)
                {
                    addTitle($"Restores {str.RestoreHP} Health");
                }
                if (str.MaxStack > 0)
                {
                    // The cap is displayed one higher than MaxStack, so a MaxStack of 4 reads
                    // "Stacks Up To 5"; items with 0 get no row.
                    addTitle($"Stacks Up To {str.MaxStack + 1}");
                }
                if(str is PetStruct)
                {
                    addTitle((str as PetStruct).Generator ? "Generator (Save in Vault)" : "One Time Use");
                }
                if (str is SkinStruct)
                {
                    addTitle((str as SkinStruct).Generator ? "Generator (Save in Vault)" : "One Time Use");
                }
                if (item.Soulbound)
                {
                    addTitle("Soulbound");
                }
                for (int i = 0; i < str.Explain.Length; i++)
                {
                    // Extra name/value rows from the item data; the value is drawn in regular
                    // weight, unlike the bold values of the other labels.
                    addLabel(str.Explain[i].Item1 + ":", str.Explain[i].Item2, false);
                }
                if (str.Consumable && owns)
                {
                    addTitle("( Double Tap To Use )");
                }
                // Multiplying by 1000 gives soulbound copies a different id from plain ones; type
                // 7 gives 7 or 7000. The mystery box branch leaves id unset.
                id = str.Type * (item.Soulbound ? 1000 : 1);
            }
        }

        /// <summary>
        /// Starts a new bold row at the left margin. Its Y is lastAdded's Y plus half of lastSize.Y
        /// plus 5% of the tooltip height.
        /// </summary>
        private void addTitle(object name)
        {
            LabelNode n = new LabelNode();
            n.bold = true;
            n.text = name.ToString();
            n.textSize = size.Y * 0.04f;
            n.position = new Vector2(size.Y * 0.05f, lastAdded.position.Y + lastSize.Y / 2 + size.Y * 0.05f);
            n.hAlign = HorizontalAlignment.Left;
            addElement(n);
        }

        private void addContent(object content, Color color)
        {
            LabelNode n = new LabelNode();
            n.textSize = size.Y * 0.04f;
            // Places the text one gap to the right of the previous node, on the same row.
            n.position = new Vector2(lastAdded.position.X + lastSize.X + size.Y * 0.05f, lastAdded.position.Y);
            n.hAlign = HorizontalAlignment.Left;
            n.text = content.ToString();
            n.color = color;
            // If the text would run past the right edge, it wraps to the left margin one 5% step
            // lower. The check uses the size measured after the text was set.
            if (n.position.X + n.size.X > size.X)
            {
                n.position.X = size.Y * 0.05f;
                n.position.Y += size.Y * 0.05f;
            }
            addElement(n);
        }

        /// <summary>
        /// Writes a bold name as a new row, then the content beside it on that row; passing false
        /// for contentBold draws only the content in regular weight.
        /// </summary>
        private void addLabel(object name, object content, bool contentBold = true)
        {
            LabelNode n = new LabelNode();
            n.bold = true;
            n.text = name.ToString();
            n.textSize = size.Y * 0.04f;
            n.position = new Vector2(size.Y * 0.05f, lastAdded.position.Y + lastSize.Y / 2 + size.Y * 0.05f);
            n.hAlign = HorizontalAlignment.Left;
            addElement(n);

            LabelNode n2 = new LabelNode();
            n2.bold = contentBold;
            n2.text = content.ToString();
            n2.textSize = size.Y * 0.04f;
            n2.position = new Vector2(lastAdded.position.X + lastSize.X + size.Y * 0.05f, lastAdded.position.Y);
            n2.hAlign = HorizontalAlignment.Left;
            addElement(n2);
        }

        private void createMysteryBox(MysteryBoxStruct str, bool owns)
        {
            // The title row anchors the first icon. Icons go three per row: indices 0, 3, 6 and so
            // on force a new row indented by an extra 8% of the height, while the others follow on
            // the right and can still wrap if they overflow. Five items therefore form rows of
            // three and two.
            addTitle("Open to receive one of these items.");
            for (int i = 0; i < str.Items.Length; i++)
            {
                if(i % 3 == 0)
                {
                    addMysteryGraphic(DataLibrary.getItem(str.Items[i]), true, size.Y * 0.08f);
                }
                else
                {
                    addMysteryGraphic(DataLibrary.getItem(str.Items[i]), false, 0);
                }
                
            }

            if (str.Consumable && owns)
            {
                addTitle("( Double Tap To Use )");
            }
        }

        private void addMysteryGraphic(ObjStruct str, bool newLine, float xOff)
        {
            GameObjectNode n = new GameObjectNode();
            n.setup(str.File, str.Index);
            // Each icon is scaled to 12% of the tooltip height, like the header icon.
            n.scale = new Vector2(size.Y * 0.12f / n.src.Height);
            float yDiff = 0;
            // When the previous node is text rather than an icon, the icon is pushed 5% lower to
            // clear it.
            if(!(lastAdded is GameObjectNode))
            {
                yDiff = size.Y * 0.05f;
            }
            n.position = new Vector2(lastAdded.position.X + lastSize.X + size.Y * 0.05f, lastAdded.position.Y + yDiff);

            // A new row returns to the left margin plus xOff and drops by the previous node's
            // height plus 1% of the tooltip height.
            if (newLine || n.position.X + n.size.X > size.X)
            {
                n.position.X = size.Y * 0.05f + xOff;
                n.position.Y += size.Y * 0.01f + lastSize.Y;
            }
            addElement(n);
        }
    }
}
