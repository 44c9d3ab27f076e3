/*
 * Builds a mobile tooltip for one Item as a column of sprites and text rows inside a
 * GameObjectLayer anchored at the tooltip's bottom-left corner. The constructor does all the
 * layout. It places the item sprite, name, affix and description, then walks the item's data kind
 * by kind (equipment, keys, stat boosters, mystery boxes, banners, pets, skins, hats, consumables)
 * and appends rows through AddLabel and its sibling helpers. Each helper positions its node from
 * the inherited _lastElement, so call order is row order. Player-dependent numbers (cooldown,
 * costs, potion restores) are rewritten on every Update through stored label fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JalbeVia.Data;
using JalbeVia.Data.Affixes;
using JalbeVia.Data.Containers;
using JalbeVia.Data.Items;
using JalbeVia.Structures;
using JalbeVia.Tools;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Components;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI.Mobile.Tooltips
{
    /// <summary>
    /// Members used but not declared here (Size, _value, _hash, _lastElement, AddElement,
    /// ProcessSize, Update) are inherited from MobileTooltip&lt;Item&gt;. Rows are placed with Y
    /// values that shrink from one row to the next, starting from a layer anchored at (0, 1).
    /// </summary>
    public class MobileItemTooltip: MobileTooltip<Item>
    {
        /// <summary>
        /// Horizontal inset as a fraction of height. With a height of 1000 the left margin is 20
        /// units, and most helpers then add DarzaWindow.WidthOffset or Prefs.ui_offset_left on top.
        /// </summary>
        private const float Offset_X = 0.02f;
        /// <summary>
        /// Gap used only by AddContent, both between items on one line and between wrapped lines,
        /// as a fraction of the tooltip height.
        /// </summary>
        private const float Content_Spacing = 0.012f;
        /// <summary>
        /// Text height for the name label, the same-line damage value and AddContent entries, as a
        /// fraction of height; ordinary rows use 0.035 instead.
        /// </summary>
        private const float Content_Size = 0.045f;

        /// <summary>
        /// Parent of every node the tooltip draws. The constructor registers it both as an element
        /// and as a child, and every later sprite and label is added under it.
        /// </summary>
        private readonly GameObjectLayer _gol;
        /// <summary>
        /// Starts true and is cleared only when a player exists and rejects the item. With no
        /// player the tooltip therefore shows the "Used By:" list rather than the unequippable one.
        /// </summary>
        private readonly bool _usable = true;
        /// <summary>
        /// Read and cleared only by AddLabelWithSprite. Because it is a field, the first call on a
        /// tooltip is the only one that sees it true.
        /// </summary>
        private bool first = true;
        private Item _item;
        private LabelNode _itemAffix = null;
        /// <summary>
        /// Same object as _item.Data, captured once so Update and the restore helpers need not go
        /// through the item again.
        /// </summary>
        private readonly ItemData _data;

        /// <summary>
        /// Label fields kept so Update can rewrite their text. Each stays null when its row was
        /// never created, and the Update helpers test for that, except the cooldown helper, which
        /// repeats the constructor's Cooldown &gt; 0 test instead.
        /// </summary>
        private LabelNode _cooldown = null;
        private LabelNode _manaCost = null;
        private LabelNode _healthCost = null;
        private LabelNode _healthCostPercent = null;
        private LabelNode _restoreHp = null;
        private LabelNode _restoreMp = null;

        /// <summary>
        /// Targets of the frame callbacks SetItemSprite and SetProjSprite. They are assigned in the
        /// same branch that creates the matching Animation, so a callback never runs with its
        /// target still null.
        /// </summary>
        private ItemObject itemSprite = null;
        private Animation _itemAnimation = null;
        private ItemObject projSprite = null;
        private Animation _projectileAnimation = null;

        /// <summary>
        /// Negative and positive stat rows use _red and _green. The components 20, 204, 44 are
        /// 14CC2C in hex, the same colour written inline in the Heals and Restores tags.
        /// </summary>
        private static readonly Color _red = new Color(255, 30, 20, 255);
        private static readonly Color _green = new Color(20, 204, 44, 255);
     
        private static readonly Color _greenHexable = new Color(0,255,0,255);
        private static readonly string _greenHex = _greenHexable.PackedValue.ToString("X");
        private static readonly Color _unusuable = ColorUtils.GetColor(0xFF4C4C);
        private static readonly Color _soulbound = ColorUtils.GetColor("#A567E0");
        /// <summary>
        /// Default colour for rows given no colour. 179 is B3 in hex, so it matches the b3b3b3 tag
        /// that CreateSubTitle wraps around subtitles.
        /// </summary>
        private static readonly Color _textColor = new Color(179, 179, 179);
        private static readonly Color _white = ColorUtils.GetColor(0xFFFFFF);
        private static readonly Color _divineObject = new Color(21, 86, 191);
        private static readonly Color _eventReward = new Color(32, 216, 155);
        private static readonly Color _eventItem = new Color(233, 177, 27);
        private static readonly Color _questItem = new Color(109, 104, 216);
        private static readonly Color _craftingMaterial = new Color(176, 129, 79);
        private static readonly Color _reanimates = new Color(92, 92, 242);
        private static readonly Color _emoteItem = new Color(255, 202, 0);
        private static readonly Color _titleItem = new Color(174, 205, 174);

        /// <summary>
        /// Short suffix printed after each stat amount. Every lookup uses the indexer, so a
        /// PlayerStat missing from these eight keys throws KeyNotFoundException wherever Stats[...]
        /// is read.
        /// </summary>
        private static Dictionary<PlayerStat, string> Stats = new Dictionary<PlayerStat, string>()
        {
            { PlayerStat.Health, "Hp" },
            { PlayerStat.Mana, "Mp" },
            { PlayerStat.Attack, "Att" },
            { PlayerStat.Armor, "Arm" },
            { PlayerStat.Dexterity, "Dex" },
            { PlayerStat.Speed, "Spd" },
            { PlayerStat.Vitality, "Vit" },
            { PlayerStat.Wisdom, "Wis" }
        };

        /// <summary>
        /// Hex colours without a leading '#', keyed by affix tier. They are used both as
        /// ColorUtils.GetColor input and inside inline colour tags. An affix whose Tier is not one
        /// of these seven keys makes every AffixColors[...] lookup throw.
        /// </summary>
        private static readonly Dictionary<short, string> AffixColors = new Dictionary<short, string>()
        {
            // Affix Item Colors
            { 1, "CC4444" }, // Red
            { 2, "cc5500" }, // Orange
            { 3, "00CC66" }, // Green
            { 4, "00aacc" }, // Blue
            { 5, "ff008b" }, // Pink
            // Special Item Colors
            { -1, "FF0000" }, // Unique Red
            { -2, "FF0000" }, // Relic Red
        };

        private static float TierPositionX;
        private static float TierPositionY;

        /// <summary>
        /// owns gates only the consumable "Double Tap to Use" block. The rest of the layout is
        /// independent of it, and rows appear in exactly the order the calls below are written.
        /// </summary>
        public MobileItemTooltip(Vector2 screensize, Item value, bool owns = true): base(screensize, value)
        {
            _item = value;
            _data = value.Data;

            // _usable is left true when there is no player, because Usable is only asked when
            // World.Shared.Player exists.
            if (World.Shared.Player != null && 
                !World.Shared.Player.Usable(value))
            {
                _usable = false;
            }

            // Margin derived from the screen height passed in. The helpers recompute it from
            // Size.Y, so the two agree only while Size.Y matches screensize.Y.
            var mobileOffsetX = screensize.Y * Offset_X;

            // Both anchor and origin are (0, 1), so children are laid out from the layer's
            // bottom-left corner, and every child below repeats that pair to share the same frame.
            _gol = new GameObjectLayer();
            _gol.ParentAnchor = new Vector2(0f, 1f);
            _gol.Origin = new Vector2(0f, 1f);
            AddElement(_gol);
            AddChild(_gol);

            var id = value.Data;

            var sprite = new ItemObject();
            // Skin items take their sprite from the character sheet; all others use the regular
            // item sheet with the same File and Index.
            sprite.SetSprite(id is SkinData ? TextureManager.GetCharacterSprite( id.File, id.Index ) :  TextureManager.GetSprite( id.File, id.Index ));
            sprite.ScaleAspectHeight(screensize.Y * 0.1f);
            sprite.Origin = new Vector2( 0f, 1f);
            // One margin in from the anchored corner on both axes: X adds the window width offset,
            // and Y is the negative of the same margin.
            sprite.Position = new Vector3(mobileOffsetX + DarzaWindow.WidthOffset, -mobileOffsetX, 0);
            _gol.AddChild(sprite);
            AddElement(sprite);

            // Textile items tint the sprite with their textile value on both masks; other items
            // leave the masks untouched.
            if (id is TextileData textile)
            {
                sprite.Mask1 = textile.Textile;
                sprite.Mask2 = textile.Textile;
            }

            // Animated items replace the static sprite with the first frame of an Animation. Index
            // 1 is used for shiny items and 0 otherwise, so a shiny animated item needs at least
            // two Textures entries. Each later frame reaches the sprite through SetItemSprite.
            if (_data.Textures.Length != 0)
            {
                int i = 0;
                if (_item.Shiny) { i = 1; }
                itemSprite = sprite;
                _itemAnimation = new Animation(_data.File, _data.Textures[i], _data, false);
                _itemAnimation.SetState(AnimationState.Attack, false);
                _itemAnimation.FrameIncremented = SetItemSprite;
                sprite.SetSprite(_itemAnimation.Current);
            }

            LabelNode nameLabel = new LabelNode();

            nameLabel.ParentAnchor = new Vector2(0f, 1f);
            nameLabel.Origin = new Vector2(0f, 0.5f);
            nameLabel.Font = GameFont.Jaunt32;
            nameLabel.Outlined = true;
            nameLabel.ScaleTo(screensize.Y * Content_Size);
            nameLabel.Color = new Color(255, 255, 255);
            nameLabel.Text = id.Id;
            // The name sits to the right of the item sprite, at 1.1 times its scaled width, and
            // 0.6 of its scaled height below the sprite's Y. With a sprite 100 units tall at Y
            // -20, the name is centred at Y -80.
            nameLabel.Position = new Vector3(mobileOffsetX + DarzaWindow.WidthOffset + sprite.Size.X * sprite.Scale.X * 1.1f, sprite.Position.Y - (sprite.Size.Y * sprite.Scale.Y * 0.6f), 0f);
            _gol.AddChild(nameLabel);
            AddElement(nameLabel);

            // The affix line appears only for equipment with AffixType above zero. Its colour
            // comes from AffixColors, so the affix tier must be one of that table's keys.
            if (_item.Data is EquipmentData && _item.AffixType > 0)
            {
                _itemAffix = new LabelNode();
                _itemAffix.ParentAnchor = new Vector2(0f, 1f);
                _itemAffix.Origin = new Vector2(0f, 1f);
                _itemAffix.Font = GameFont.Jaunt;
                _itemAffix.Bold = true;
                _itemAffix.ScaleTo(screensize.Y * 0.035f);
                _itemAffix.Color = ColorUtils.GetColor(AffixColors[_item.Affix.Tier]);
                _itemAffix.Text = _item.Affix.Id;
                // Placed directly under the item sprite: its scaled height plus 5 units lower, at
                // the same X.
                _itemAffix.Position = sprite.Position + new Vector3(0, -sprite.ScaledSize.Y - 5, 0);
                _gol.AddChild(_itemAffix);
                AddElement(_itemAffix);
            }

            // Description Y equals the sprite Y, minus 1.15 sprite heights, minus a 0.0075 *
            // Size.Y gap. For a sprite at -20 that is 100 tall, with Size.Y 1000, the result is
            // -20 - 115 - 7.5 = -142.5. An affix label 30 tall moves it to -172.5.
            var descY = sprite.Position.Y - (sprite.Size.Y * sprite.Scale.Y * 1.15f) - (Size.Y * 0.005f * 1.5f);
            if (_itemAffix != null)
            {
                descY -= _itemAffix.ScaledSize.Y;
            }

            LabelNode description = new LabelNode();
            description.Font = GameFont.Jaunt32;
            description.Color = new Color(150, 150, 150);
            description.Outlined = true;
            description.ParentAnchor = new Vector2(0f, 1f);
            description.Origin = new Vector2(0f, 1f);
            description.ScaleTo(screensize.Y * 0.035f);
            // Wrap width is the full tooltip width less a margin on each side and the window width
            // offset.
            description.ScaledParagraphWidth = Size.X - (mobileOffsetX * 2f) - DarzaWindow.WidthOffset;
            description.Position = new Vector3(mobileOffsetX + DarzaWindow.WidthOffset, descY, 0f);
            description.Text = id.Description;
            _gol.AddChild(description);
            AddElement(description);

            // Shows SubDesc in the item's own colour with alpha dropped. It is added even when
            // SubDesc is empty, and the mystery box layout later depends on that difference.
            AddLabel(id.SubDesc, new Color(id.Color.R, id.Color.G, id.Color.B));

            // Everything in this block applies only to EquipmentData. Flags such as EventItem,
            // QuestItem and CraftingMaterial are read from the general data, but this method shows
            // them only for equipment.
            if (id is EquipmentData equip)
            {
                if (equip.DivineObject)
                {
                    AddLabel("Divine Object", _divineObject);
                }

                if (equip.EventReward)
                {
                    AddLabel("Event Reward", _eventReward);
                }

                if (id.EventItem)
                {
                    AddLabel("Event Item", _eventItem);
                }

                if (id.QuestItem)
                {
                    AddLabel("Quest Item", _questItem);
                }

                if (id.CraftingMaterial)
                {
                    AddLabel("Crafting Material", _craftingMaterial);
                }

                if (id.Emote)
                {
                    AddLabel("Emote Unlocker", _emoteItem);
                }

                if (id.GivesTitle)
                {
                    AddLabel("Title Unlocker", _titleItem);
                }

                // Emote equipment gets two rows: the coloured "Emote Unlocker" row above, and this
                // row naming the slash command.
                if (id.Emote)
                {
                    AddLabel("<c#0x94eadf>Command:<c/> /"  + id.EmoteCommand);
                }

                // Only the first entry of Projectiles feeds the damage, range and on-hit rows,
                // even when the weapon lists several.
                if (equip.Projectiles.Length != 0)
                {
                    var proj = equip.Projectiles[0];

                    var min = proj.MinDamage;
                    var max = proj.MaxDamage;

                    // Affix damage, rate of fire and colour all hinge on AffixType > 0. affixColor
                    // stays white otherwise, and that white is still interpolated into later tags.
                    var affixApplies = _item.AffixType > 0;
                    var affixColor = "ffffff";

                    if (affixApplies)
                    {
                        // The multiplier is applied and then truncated by the short cast.
                        // MinDamage 40 and MaxDamage 61 with Damage 1.15 become 46 and 70, since
                        // 70.15 truncates to 70.
                        min = (short)(proj.MinDamage * _item.Affix.Damage);
                        max = (short)(proj.MaxDamage * _item.Affix.Damage);
                        affixColor = AffixColors[_item.Affix.Tier];
                    }

                    // A fixed-damage projectile prints one number; otherwise it prints "min -
                    // max", for example "46 - 70".
                    var proj_damage = (min == max ? $"{min}" : $"{min} - {max}");

                    var damage = $"<c#ffffff>{proj_damage}<c/>";

                    // The suffix shows the multiplier's distance from 1. Damage 1.2 gives
                    // "(+20%)", Damage 0.9 gives "(-10%)", and a multiplier Utils.Equals judges
                    // equal to 1 adds nothing.
                    if (affixApplies && !Utils.Equals(1f, _item.Affix.Damage))
                    {
                        var damagePercent = _item.Affix.Damage - 1.0f;
                        var affixDamage = damagePercent > 0 ? "+" : "-";
                        damage += " " + $"<c#{affixColor}>({affixDamage}{MathF.Abs(damagePercent) * 100f:n0}%)<c/>";
                    }

                    // Bomb projectiles show Heals or Damage plus a radius, and skip the sprite,
                    // pierce flags and range rows of the ordinary branch.
                    if (proj is ProjBombDesc bomb)
                    {
                        if (bomb.Heals)
                        {
                            AddLabel($"{CreateSubTitle("Heals:")} <c#14CC2C>{damage}<c/>");
                        }
                        else
                        {
                            AddLabel($"{CreateSubTitle("Damage:")} {damage}");
                        }

                        AddLabel($"{CreateSubTitle("Radius:")} {bomb.Radius}");
                    }
                    else
                    {
                        // The subtitle row is stacked normally. The number is then drawn beside it
                        // by AddLabelInFrontSameLine, which does not register the node as an
                        // element, so _lastElement is still the subtitle afterwards.
                        AddLabel($"{CreateSubTitle("Damage:")}" + "");
                        AddLabelInFrontSameLine($"{damage}", Size.Y * Content_Size);

                        var vec = _lastElement.Position;

                        // Looks up the projectile object by id. The explicit cast throws
                        // InvalidCastException if the object found is not ProjectileData.
                        var projectile_type = (ProjectileData)GameData.Shared.ObjectsId[proj.Id];

                        ItemObject projectile = new ItemObject();
                        projectile.SetSprite(TextureManager.GetSprite(projectile_type.File, projectile_type.Index));
                        projectile.AlphaOutline = true;
                        projectile.ParentAnchor = new Vector2(0f, 1f);
                        projectile.Origin = new Vector2(0f, 1f);
                        projectile.ScaleAspectHeight(Size.Y * 0.04f);
                        // The projectile icon is placed right of the subtitle by its scaled width
                        // plus Prefs.ui_offset_left. It is raised by three times the subtitle's
                        // exact Y scale.
                        projectile.Position = _lastElement.Position + new Vector3(Prefs.ui_offset_left + _lastElement.ScaledSize.X, _lastElement.ExactScale.Y * 3.0f, 0);
                        _gol.AddChild(projectile);

                        // Mirrors the item animation: the shiny index 1 or 0 selects the texture
                        // set, and frames reach the icon through SetProjSprite. The item's own
                        // data, not the projectile's, is passed to the Animation.
                        if (projectile_type.Textures.Length != 0)
                        {
                            int j = 0;
                            if (_item.Shiny) { j = 1; }
                            projSprite = projectile;
                            _projectileAnimation = new Animation(projectile_type.File, projectile_type.Textures[j], _data, false);
                            _projectileAnimation.SetState(AnimationState.Attack, false);
                            _projectileAnimation.FrameIncremented = SetProjSprite;
                            projectile.SetSprite(_projectileAnimation.Current);
                        }

                        // Moves the subtitle row right from its saved position by the icon's
                        // scaled width plus six times the subtitle's X scale. Y is unchanged, so
                        // the next AddLabel still stacks below it.
                        _lastElement.Position = vec + new Vector3(projectile.ScaledSize.X + _lastElement.ExactScale.X * 6, 0, 0);

                        if (proj.IgnoreTerrain)
                            AddLabel("<c#A9D7F2>Ignores Terrain<c/>");
                        if (proj.IgnoreEntity)
                            AddLabel("<c#A9D7F2>Pierces Entities<c/>");
                        if (proj.IgnoreArmor)
                            AddLabel("<c#A9D7F2>Ignores Armor<c/>");

                        // Boomerang projectiles travel out and back, so their listed range is half
                        // the distance travelled.
                        var aoeReductor = proj.Boomerang ? 0.5f : 1; // Boomerangs moves two ways

                        // Range is Lifetime times Speed, truncated to one decimal, then scaled.
                        // Lifetime 0.5 and Speed 15 give 7.5; a boomerang with the same values
                        // shows 3.75.
                        AddLabel($"Range: <c#FFFFFF>{aoeReductor * (Math.Floor(proj.Lifetime * (proj.Speed) * 10) / 10)}<c/>");
                    }

                    // A single shot is the default and gets no row; only NumProj of 2 or more is
                    // listed.
                    if (equip.NumProj > 1)
                    {
                        AddLabel($"Shots: <c#FFFFFF>{equip.NumProj}<c/>");
                    }

                    var fire_rate = equip.RateOfFire;

                    // The base rate is truncated when scaled to a percentage, while the affixed
                    // path below rounds, so RateOfFire 1.25 prints "125%" here.
                    var fire_rate_int = (int)(equip.RateOfFire * 100);
                    var fire_rate_string = fire_rate_int + "%";

                    // With an affix, RateOfFire 1.0 and a multiplier of 1.1 give fire_rate 1.1,
                    // printed as "110%" with the suffix "(+10.00%)". The suffix uses two decimals,
                    // unlike the damage suffix.
                    if (affixApplies && !Utils.Equals(1f, _item.Affix.RateOfFire))
                    {
                        fire_rate *= _item.Affix.RateOfFire;

                        fire_rate_int = (int)Math.Round(fire_rate * 100);
                        fire_rate_string = fire_rate_int + "%";

                        var fireRatePercent = ((float)fire_rate - (float)equip.RateOfFire);
                        var affixFirerate = fireRatePercent > 0 ? "+" : "-";
                        fire_rate_string += " " + $"<c#{affixColor}>({affixFirerate}{MathF.Abs(fireRatePercent) * 100f:n2}%)<c/>";
                    }

                    // The row is hidden when the final rate Utils.Equals 1, so a 100% weapon
                    // without a rate affix shows no Fire Rate line.
                    if (!Utils.Equals(1d, fire_rate))
                    {
                        AddLabel(CreateSubTitle("Fire Rate: ") + fire_rate_string);
                    }

                    // Both totals stay 0 without a player. Otherwise each is the player's total
                    // with this item's slot left out, plus this item's own value, giving the
                    // figures as if the item were equipped.
                    var sd = 0.0f;
                    var sr = 0.0f;
                    if (World.Shared.Player != null)
                    {
                        sd = World.Shared.Player.CalculateStatusDurationWithout(_value.Data.SlotType);
                        sd += _value.StatusDuration;

                        sr = World.Shared.Player.CalculateEffectRadiusWithout(_value.Data.SlotType);
                        sr += _value.EffectRadius;
                    }

                    if (proj.Effects.Length != 0)
                    {
                        AddLabel("On Hit:");

                        // Tethering projectiles add two fixed rows. The heal share is fixed text,
                        // not computed from any field.
                        if (proj.TetherDuration > 0.0f)
                        {
                            AddLabel(CreateSubTitle($"<c#FFFFFF>Tether Duration:<c/> {proj.TetherDuration}" + "s"));
                            AddLabel(CreateSubTitle("<c#FFFFFF>Heal Amount:<c/> 3.33% damage dealt"));
                        }

                        foreach (var eff in proj.Effects)
                        {
                            // Duration and area grow by their own base times the totals. Time 2
                            // with sd 0.5 gives 3.00s, and Area 1 with sr 0.2 gives 1.20. A zero
                            // area omits the "Area (...)" prefix, and a zero amount omits the "by
                            // N" part.
                            var time = eff.Time;
                            var area = eff.Area;

                            if (World.Shared?.Player != null)
                            {
                                time += eff.Time * sd;
                                area += eff.Area * sr;
                            }

                            var text = $"{(area > 0 ? $"Area ({area:n2}) " : "")}{eff.Effect}{(eff.Amount > 0 ? $" by {eff.Amount}" : "")} ({time:n2}s)";
                            AddStatusEffect(TextureManager.GetStatusEffect(eff.Effect), eff.Effect, eff.Level, text, _eventItem);
                        }
                    }
                }

                // Stays 1 without a player. Mana cost below ignores it in that case, but both
                // health costs still apply it, which reduces them to 0 and hides their rows.
                float abilityCost = 1f;

                if (World.Shared?.Player != null)
                {
                    abilityCost = World.Shared.Player.CalculateAbilityCostWithout(_value.Data.SlotType);
                    abilityCost += _value.AbilityCost;
                }

                var managCost = equip.ManaCost;
                if (World.Shared?.Player != null)
                {
                    // Cost is reduced by its own share: ManaCost 100 with abilityCost 0.1 gives
                    // 90, truncated to short.
                    managCost = (short)(managCost - managCost * abilityCost);
                }

                // Whether the row exists depends on the base ManaCost, not the reduced value. A
                // cost reduced to 0 still shows "0", and the label is stored for
                // UpdateAbilityCostText.
                if (equip.ManaCost > 0)
                {
                    var text = $"{CreateSubTitle("Mana Cost:")} <c#965285>{managCost}<c/>";
                    var label = AddLabel(text);
                    _manaCost = label;
                }

                // Cooldown shrinks by the combined ability speed: 5s with speed 0.2 prints
                // "4.00s". Without a player the base value is shown. The label is kept for
                // UpdateCooldownText, which repeats this exact calculation.
                if (equip.Cooldown > 0)
                {
                    var cooldown = equip.Cooldown;

                    if (World.Shared?.Player != null)
                    {
                        var speed = World.Shared.Player.CalculateAbilitySpeedWithout(_value.Data.SlotType);
                        speed += _value.AbilitySpeed;
                        cooldown -= cooldown * speed;
                    }

                    var text = CreateSubTitle("Cooldown: ") + $"{cooldown:n2}" + "s";
                    var label = AddLabel(text);
                    _cooldown = label;
                }

                var healthCost = equip.HealthCost;
                // Computed whether or not a player exists. HealthCost 20 with abilityCost 0.2
                // gives 16, while with no player abilityCost is 1 and the row disappears because
                // 20 - 20 is 0.
                healthCost = (short)(healthCost - healthCost * abilityCost);
                if (healthCost > 0)
                {
                    var text = $"{CreateSubTitle("Health Cost:")} <c#B2334D>{healthCost} current<c/>";

                    // The suffix prints abilityCost itself with the "###" format, so 0.2 shows
                    // "(+20%)". It is added only when the item has an affix and the reduced cost
                    // differs from the base.
                    if (_item.Affix != null && healthCost != equip.HealthCost)
                    {
                        var affixColor = AffixColors[_item.Affix.Tier];
                        float tempDamageValue = abilityCost;
                        var affixDamage = tempDamageValue > 0 ? "+" : "-";
                        text += " " + $"<c#{affixColor}>({affixDamage}{MathF.Abs(tempDamageValue) * 100f:###}%)<c/>";
                    }

                    var label = AddLabel(text);
                    _healthCost = label;
                }

                var healthCostPercent = equip.HealthCostPercent;
                // Same reduction on a fraction: HealthCostPercent 0.1 with abilityCost 0.2 becomes
                // 0.08, printed as "8%" by the "###" format.
                healthCostPercent = (float)(healthCostPercent - (healthCostPercent * abilityCost));
                if (healthCostPercent > 0)
                {
                    var text = $"{CreateSubTitle("Health Cost Percent:")} <c#B2334D>{healthCostPercent * 100f:###}%<c/>";

                    if (_item.Affix != null && !Utils.Equals(healthCostPercent, equip.HealthCostPercent))
                    {
                        var affixColor = AffixColors[_item.Affix.Tier];
                        float tempDamageValue = abilityCost;
                        var affixDamage = tempDamageValue > 0 ? "+" : "-";
                        text += " " + $"<c#{affixColor}>({affixDamage}{MathF.Abs(tempDamageValue) * 100f:###}%)<c/>";
                    }

                    var label = AddLabel(text);
                    _healthCostPercent = label;
                }

                // Shared by the Effects and Lingers blocks so the "On Use:" subtitle appears once,
                // before whichever list comes first.
                var linger = false;

                if (equip.Effects.Length != 0)
                {
                    AddLabel(CreateSubTitle("On Use:") ?? "");
                    linger = true;

                    foreach (var eff in equip.Effects)
                    {
                        var time = eff.Time;
                        var area = eff.Area;

                        // Unlike the on-hit effects, these use the player's current StatusDuration
                        // and EffectRadius without removing this slot. Time 4 with StatusDuration
                        // 0.25 prints "(5.00s)".
                        if (World.Shared?.Player != null)
                        {
                            time += eff.Time * World.Shared.Player.StatusDuration;
                            area += eff.Area * World.Shared.Player.EffectRadius;
                        }

                        var text = $"{eff.Effect} ({time:n2}s){(area > 0 ? $" in Radius ({area:n2})" : "")}{(eff.Amount > 0 ? $" by {eff.Amount}" : "")} ";
                        AddStatusEffect(TextureManager.GetStatusEffect(eff.Effect), eff.Effect, eff.Level, text, _green);
                    }
                }

                if (equip.Lingers.Length != 0)
                {
                    if (!linger)
                    {
                        linger = true;
                        AddLabel(CreateSubTitle("On Use:") ?? "");
                    }

                    foreach (var lng in equip.Lingers)
                    {
                        var time = lng.LingerTime;
                        var area = lng.Area;

                        if (World.Shared?.Player != null)
                        {
                            time += lng.LingerTime * World.Shared.Player.StatusDuration;
                            area += lng.Area * World.Shared.Player.EffectRadius;
                        }

                        var text = "";

                        if (lng.Damage > 0)
                        {
                            // Lingers with damage show damage per tick times ticks per second,
                            // truncated to an int. Time 0.25 gives 4 ticks, so Damage 10 shows "40
                            // DPS". Time 0.3 gives 3 ticks, since 3.33 truncates.
                            var dps = (int)(1.0d / lng.Time);

                            text = $"{lng.Damage * dps} DPS ({time:n2}s) in Radius ({area:n2})";
                            AddLingerDamage(TextureManager.GetParticle(Particle.Enraged), text, Color.White);
                        }
                        else
                        {
                            // Lingers without damage are listed as a status effect with the
                            // boosted radius and duration instead.
                            text = $"{lng.Effect} in Radius ({area:n2}) for ({time:n2}s)";
                            AddStatusEffect(TextureManager.GetStatusEffect(lng.Effect), lng.Effect, lng.Level, text, _green);
                        }
                    }
                }

                // Stat rows come after all cost and effect rows, under their own "On Equip:" or
                // "On Use:" header.
                CreateItemStatIncreases(equip);

                if (equip.Reanimates)
                {
                    AddLabel("Prevents Death", _eventItem);
                }
            }


            // Enchanted keys reuse the "Event Item" label and colour; keys without Enchanted add
            // nothing here.
            var key = id as KeyData;
            if (key != null)
            {
                if (key.Enchanted)
                {
                    AddLabel("Event Item", _eventItem);
                }
            }

            var statBooster = id as StatBoosterData;
            if (statBooster != null)
            {
                foreach (var stat in statBooster.Boosts)
                {
                    var positive = stat.Value > 0;

                    // Positive boosts are green and negative red, with the sign printed
                    // explicitly. The eight-minute duration is fixed text, not read from the data.
                    AddLabel($"<c#FFFFFF>Boosts<c/> {(positive ? '+' : '-')}{Math.Abs(stat.Value)} {Stats[stat.Key]} <c#FFFFFF>for<c/> <c#ffff77>8 Min<c/>", positive ? _green : _red);
                }
            }

            var mysteryBox = id as MysteryBoxData;
            if (mysteryBox != null)
            {
                AddLabel("Open to receive one random item from below.", new Color(255, 255, 255));
                AddLabel("All items received are <c#A567E0>Soulbound.<c/>", new Color(255, 255, 255));

                for (int i = 0; i < mysteryBox.Items.Length; i++)
                {
                    int row = i % mysteryBox.Row;
                    int column = i / mysteryBox.Row;

                    ItemObject itemObj = new ItemObject();
                    // Each entry is wrapped in a new Item to read its data. Entries with null data
                    // draw nothing, but the grid index still advances and leaves an empty cell.
                    var item = new Item(mysteryBox.Items[i]);
                    var content = item.Data;

                    if (content != null)
                    {
                        if (content is SkinData skin)
                        {
                            itemObj.SetSprite(TextureManager.GetCharacterSprite(content.File, content.Index, 0));
                        }
                        else
                        {
                            itemObj.SetSprite(TextureManager.GetSprite(content.File, content.Index));
                        }

                        if (content is TextileData contentTextile)
                        {
                            itemObj.Mask1 = contentTextile.Textile;
                        }

                        itemObj.ParentAnchor = new Vector2(0f, 1f);
                        itemObj.Origin = new Vector2(0f, 1f);
                        itemObj.ScaleAspectHeight(screensize.Y * 0.1f);
                        itemObj.AlphaOutline = true;
                        ProcessSize(itemObj, false);

                        // Rows start below the last stacked element: 3.22 of its height when
                        // SubDesc is non-empty, and 2.2 when it is empty.
                        if (!string.IsNullOrEmpty(id.SubDesc))
                        {
                            itemObj.Position = new Vector3(mobileOffsetX + Prefs.ui_offset_left + (row * itemObj.ScaledSize.X), _lastElement.Position.Y - (_lastElement.ScaledSize.Y * 3.22f) - (column * itemObj.ScaledSize.Y), 0f);
                        }
                        else
                        {
                            itemObj.Position = new Vector3(mobileOffsetX + Prefs.ui_offset_left + (row * itemObj.ScaledSize.X), _lastElement.Position.Y - (_lastElement.ScaledSize.Y * 2.2f) - (column * itemObj.ScaledSize.Y), 0f);
                        }

                        _gol.AddChild(itemObj);

                        // The chance is scaled to a percentage as a decimal and printed with up to
                        // two decimals and a '.' separator in every culture: 0.125 prints "12.5%"
                        // and 0.05 prints "5%".
                        decimal percentage = ((decimal)mysteryBox.Chances[i]) * 100;
                        string formatString = percentage.ToString("0.##", CultureInfo.InvariantCulture);

                        LabelNode percentLabel = new LabelNode();
                        percentLabel.Font = GameFont.Jaunt32;
                        percentLabel.Text = formatString + "%";

                        // Origin (1, 1) with X at the icon's right edge right-aligns the
                        // percentage under that edge, 0.7 icon heights below the icon's Y.
                        percentLabel.Origin = new Vector2(1f, 1f);
                        percentLabel.ParentAnchor = itemObj.ParentAnchor;
                        percentLabel.ScaleTo(screensize.Y * 0.03f);

                        _gol.AddChild(percentLabel);
                        // Assigned through Position's components after AddChild; since .X and .Y
                        // are set directly, Position is a mutable struct field.
                        percentLabel.Position.X = itemObj.Position.X + itemObj.ScaledSize.X;
                        percentLabel.Position.Y = itemObj.Position.Y - (itemObj.ScaledSize.Y * 0.7f);
                    }
                }
            }

            if (id is BannerData banner)
            {
                if (banner.StatIncrease.Count > 0)
                {
                    // Every increase is printed with a '+' because Math.Abs drops the sign. Attack
                    // 5 and Speed 3 give "+5 Att and +3 Spd", with only the joining word in white.
                    var gains = "";
                    var keys = banner.StatIncrease.Keys.ToArray();
                    for (var i = 0; i < keys.Length; i++)
                    {
                        var key_id = keys[i];
                        var curr = banner.StatIncrease[key_id];
                        gains += $"+{Math.Abs(curr)} {Stats[key_id]}";

                        if (i < keys.Length - 1)
                        {
                            gains += " <c#FFFFFF>and<c/> ";
                        }
                    }

                    AddLabel($"<c#FFFFFF>In Radius:<c/> {gains}", new Color(20, 204, 44, 255));
                }
            }

            // The restore grows by potion efficacy: RestoreHp 100 with efficacy 0.25 shows "+125
            // HP". The efficacy is the player's total without this slot plus the item's own, and
            // the label is stored for UpdateRestoreHp.
            int hp_amount = _data.RestoreHp;
            if (World.Shared?.Player != null)
            {
                var eff = World.Shared.Player.CalculatePotionEfficacyWithout(_value.Data.SlotType);
                eff += _value.PotionEfficacy;
                hp_amount += (int)(_data.RestoreHp * eff);
            }

            if (_data.RestoreHp > 0)
            {
                var label = AddLabel($"Restores <c#14CC2C>+{hp_amount} HP<c/>");
                _restoreHp = label;
            }

            // Same calculation as the HP restore, applied to RestoreMp, with the label stored for
            // UpdateRestoreMp.
            int mp_amount = _data.RestoreMp;
            if (World.Shared?.Player != null)
            {
                var eff = World.Shared.Player.CalculatePotionEfficacyWithout(_value.Data.SlotType);
                eff += _value.PotionEfficacy;
                mp_amount += (int)(_data.RestoreMp * eff);
            }

            if (_data.RestoreMp > 0)
            {
                var label = AddLabel($"Restores <c#14CC2C>+{mp_amount} MP<c/>");
                _restoreMp = label;
            }

            // Only stackable items show a limit; MaxStack of 1 or less adds no row.
            if (id.MaxStack > 1)
            {
                AddLabel($"<c#FFFFFF>Stacks up to<c/> <c#ffff77>{id.MaxStack}<c/>");
            }

            // Pets
            var pet = id as PetData;
            // Pets list their stat changes under a plain "On Use:" row, green for gains and red
            // for losses. Each key must exist in Stats.
            if (pet != null)
            {
                AddLabel("On Use:");

                foreach (var stat in id.StatIncrease)
                {
                    var positive = stat.Value > 0;

                    AddLabel($"{(positive ? '+' : '-')}{Math.Abs(stat.Value)} {Stats[stat.Key]}", positive ? _green : _red);
                }
            }

            var skins = id as SkinData;
            if (skins != null)
            {
                // Names a class skin in a class-specific colour. A CharacterType not listed gets
                // no class row but can still show its effect.
                switch (skins.CharacterType)
                {
                    case Characters.Wizard:
                        AddLabel("Mage Skin", new Color(132, 67, 171));
                        break;
                    case Characters.Paladin:
                        AddLabel("Paladin Skin", new Color(199, 37, 57));
                        break;
                    case Characters.Rogue:
                        AddLabel("Archer Skin", new Color(77, 133, 208));
                        break;
                    case Characters.Assassin:
                        AddLabel("Assassin Skin", new Color(115, 124, 129));
                        break;
                    case Characters.Hunter:
                        AddLabel("Wyrm Rider Skin", new Color(120, 67, 67));
                        break;
                    case Characters.Warrior:
                        AddLabel("Juggernaut Skin", new Color(132, 89, 58));
                        break;
                    case Characters.Apothecary:
                        AddLabel("Apothecary Skin", new Color(76, 93, 155));
                        break;
                    case Characters.Bishop:
                        AddLabel("Bishop Skin", new Color(242, 190, 33));
                        break;
                    case Characters.Gladiator:
                        AddLabel("Gladiator Skin", new Color(175, 55, 39));
                        break;
                }

                if (!string.IsNullOrEmpty(skins.Effect))
                {
                    var @string = skins.Effect.ToString();
                    AddLabel("<c#0x94eadf>Effect:<c/> " + @string);
                }
            }

            // Hat
            if (_data.Hat && (_data.Textures.Length != 0))
            {
                // Hats with textures are labelled animated, in the same colour as static hats;
                // non-hats get neither row.
                AddLabel("Animated Hat", new Color(222, 173, 73));
            }
            else if (_data.Hat)
            {
                AddLabel("Hat", new Color(222, 173, 73));
            }

            // The effect line is shown only for hats with a non-empty Effect string.
            if (_data.Hat && !string.IsNullOrEmpty(_data.Effect))
            {
                var @string = _data.Effect;
                AddLabel("<c#0x94eadf>Effect:<c/> " + @string);
            }

            // Consumable
            if (id.Consumable && owns)
            {
                // The whole consumable block is skipped when owns is false, so tooltips for items
                // the viewer does not hold carry no usage rows.
                AddLabel("Double Tap to Use", new Color(255, 255, 255));

                // "Single Use" is shown only for consumables that are neither pets nor skins and
                // carry none of the four remove flags. Pets and skins decide their usage row below
                // from Generator.
                if (id is not PetData && id is not SkinData && id.RemoveHat == false && id.RemoveSkin == false && id.RemoveLargeTextile == false && id.RemoveSmallTextile == false)
                {
                    AddLabel("Single Use", new Color(255, 255, 255));
                }

                // Any one remove flag marks the item reusable. This is exclusive with the previous
                // row, since that one requires all four flags false.
                if (id.RemoveHat || id.RemoveSkin || id.RemoveLargeTextile || id.RemoveSmallTextile)
                {
                    AddLabel("Unlimited Use (Save in Vault)", new Color(255, 255, 255));
                }

                PetData petType = id as PetData;
                if (petType != null)
                {
                    // Pet and skin consumables choose between the two usage texts by Generator.
                    AddLabel(petType.Generator ? "Unlimited Use (Save in Vault)" : "Single Use", new Color(255, 255, 255));
                }

                SkinData skinData = id as SkinData;
                if (skinData != null)
                {
                    AddLabel(skinData.Generator ? "Unlimited Use (Save in Vault)" : "Single Use", new Color(255, 255, 255));
                }
            }

            // Soulbound flags
            if (value.CharacterBound)
            {
                // Character-bound takes precedence, so an item that is both shows only
                // "Character-bound".
                AddLabel("Character-bound", _soulbound);
            }
            else if (value.Soulbound)
            {
                AddLabel("Soulbound", _soulbound);
            }

            // Projectile size is a multiplier, so 1 means no change. 1.25 prints "+25%" and 0.9
            // prints "-10%".
            if (_item.Affix != null && !Utils.Equals(1d, (double)_item.Affix.ProjectileSize))
            {
                var size = _item.Affix.ProjectileSize - 1.0f;
                var affix = size > 0 ? "+" : "-";
                var color = AffixColors[_item.Affix.Tier];
                AddLabel($"<c#{color}>Projectile Size: {affix}{MathF.Abs(size) * 100:n0}%<c/>", _textColor);
            }

            // These affix rows are additive fractions, so 0 means no change and each is shown only
            // when Utils.Equals says it is non-zero. AbilitySpeed 0.15 prints "Ability Speed:
            // +15%" in the tier colour.
            if (_item.Affix != null && !Utils.Equals(0f, _item.Affix.AbilitySpeed))
            {
                var speed = _item.Affix.AbilitySpeed;
                var affix = speed > 0 ? "+" : "-";
                var color = AffixColors[_item.Affix.Tier];
                AddLabel($"<c#{color}>Ability Speed: {affix}{MathF.Abs(speed) * 100:n0}%<c/>", _textColor);
            }

            if (_item.Affix != null && !Utils.Equals(0f, _item.Affix.AbilityCost))
            {
                var cost = _item.Affix.AbilityCost;
                var affix = cost > 0 ? "+" : "-";
                var color = AffixColors[_item.Affix.Tier];
                AddLabel($"<c#{color}>Ability Cost: {affix}{MathF.Abs(cost) * 100:n0}%<c/>", _textColor);
            }

            if (_item.Affix != null && !Utils.Equals(0f, _item.Affix.EffectRadius))
            {
                var radius = _item.Affix.EffectRadius;
                var affix = radius > 0 ? "+" : "-";
                var color = AffixColors[_item.Affix.Tier];
                AddLabel($"<c#{color}>Effect Radius: {affix}{MathF.Abs(radius) * 100:n0}%<c/>", _textColor);
            }


            if (_item.Affix != null && !Utils.Equals(0f, _item.Affix.StatusDuration))
            {
                var duration = _item.Affix.StatusDuration;
                var affix = duration > 0 ? "+" : "-";
                var color = AffixColors[_item.Affix.Tier];
                AddLabel($"<c#{color}>Status Duration: {affix}{MathF.Abs(duration) * 100:n0}%<c/>", _textColor);
            }

            if (_item.Affix != null && !Utils.Equals(0f, _item.Affix.PotionEfficacy))
            {
                var efficacy = _item.Affix.PotionEfficacy;
                var affix = efficacy > 0 ? "+" : "-";
                var color = AffixColors[_item.Affix.Tier];
                AddLabel($"<c#{color}>Potion Efficacy: {affix}{MathF.Abs(efficacy) * 100:n0}%<c/>", _textColor);
            }

            // On-kill values are printed as whole amounts, not percentages: HealthOnKill 5 prints
            // "+5 HP on Kill".
            if (_item.Affix != null && !Utils.Equals(0f, (float)_item.Affix.HealthOnKill))
            {
                var restored = _item.Affix.HealthOnKill;
                var affix = restored > 0 ? "+" : "-";
                var color = AffixColors[_item.Affix.Tier];
                AddLabel($"<c#{color}>{affix}{restored} HP on Kill<c/>", _textColor);
            }

            if (_item.Affix != null && !Utils.Equals(0f, (float)_item.Affix.ManaOnKill))
            {
                var restored = _item.Affix.ManaOnKill;
                var affix = restored > 0 ? "+" : "-";
                var color = AffixColors[_item.Affix.Tier];
                AddLabel($"<c#{color}>{affix}{restored} MP on Kill<c/>", _textColor);
            }

            // Consumable and Any slots get no class list. Every other slot type below adds one row
            // per class, and a slot type not listed adds only the heading.
            if (id is EquipmentData eq &&
                eq.SlotType != SlotType.Consumable &&
                eq.SlotType != SlotType.Any)
            {
                // Unusable items get a red heading and red class names. The usable branch below
                // repeats the same SlotType-to-class mapping in white.
                if (!_usable)
                {
                    AddLabel("<c#FF4C4C>Unequippable, Used By:<c/>");

                    // Each class name is always paired with the same character-sprite index in
                    // both branches, for example 0 with Mage and 8 with Bishop. Keep the two
                    // branches in step when adding a class.
                    if (eq.SlotType == SlotType.Mage)
                    {
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 0, 0), "Mage", _unusuable);
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 8, 0), "Bishop", _unusuable);
                    }

                    if (eq.SlotType == SlotType.Tank)
                    {
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 1, 0), "Paladin", _unusuable);
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 5, 0), "Juggernaut", _unusuable);
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 9, 0), "Gladiator", _unusuable);
                    }

                    if (eq.SlotType == SlotType.Ranged)
                    {
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 2, 0), "Archer", _unusuable);
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 6, 0), "Apothecary", _unusuable);
                    }

                    if (eq.SlotType == SlotType.Assassin)
                    {
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 3, 0), "Assassin", _unusuable);
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 4, 0), "Wyrm Rider", _unusuable);
                    }

                    if (eq.SlotType == SlotType.Magus)
                    {
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 0, 0), "Mage", _unusuable);
                    }

                    if (eq.SlotType == SlotType.Fighter)
                    {
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 1, 0), "Paladin", _unusuable);
                    }

                    if (eq.SlotType == SlotType.Titan)
                    {
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 5, 0), "Juggernaut", _unusuable);
                    }

                    if (eq.SlotType == SlotType.Marksman)
                    {
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 2, 0), "Archer", _unusuable);
                    }

                    if (eq.SlotType == SlotType.Alchemist)
                    {
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 6, 0), "Apothecary", _unusuable);
                    }

                    if (eq.SlotType == SlotType.Lord)
                    {
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 3, 0), "Assassin", _unusuable);
                    }

                    if (eq.SlotType == SlotType.Dragon)
                    {
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 4, 0), "Wyrm Rider", _unusuable);
                    }

                    if (eq.SlotType == SlotType.Priest)
                    {
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 8, 0), "Bishop", _unusuable);
                    }

                    if (eq.SlotType == SlotType.Gladiator)
                    {
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 9, 0), "Gladiator", _unusuable);
                    }

                    if (eq.SlotType == SlotType.MagusPriest)
                    {
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 0, 0), "Mage", _unusuable);
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 8, 0), "Bishop", _unusuable);
                    }

                    if (eq.SlotType == SlotType.FighterGladiator)
                    {
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 1, 0), "Paladin", _unusuable);
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 5, 0), "Juggernaut", _unusuable);
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 9, 0), "Gladiator", _unusuable);
                    }

                    if (eq.SlotType == SlotType.MarksmanAlchemist)
                    {
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 2, 0), "Archer", _unusuable);
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 6, 0), "Apothecary", _unusuable);
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 3, 0), "Assassin", _unusuable);
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 4, 0), "Wyrm Rider", _unusuable);
                    }
                }
                else
                {
                    // Mirror of the unusable list with white text. Reached when the player can use
                    // the item, or when no player exists.
                    AddLabel("Used By:");
                    if (eq.SlotType == SlotType.Mage)
                    {
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 0, 0), "Mage", _white);
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 8, 0), "Bishop", _white);
                    }

                    if (eq.SlotType == SlotType.Tank)
                    {
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 1, 0), "Paladin", _white);
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 5, 0), "Juggernaut", _white);
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 9, 0), "Gladiator", _white);
                    }

                    if (eq.SlotType == SlotType.Ranged)
                    {
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 2, 0), "Archer", _white);
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 6, 0), "Apothecary", _white);
                    }

                    if (eq.SlotType == SlotType.Assassin)
                    {
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 3, 0), "Assassin", _white);
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 4, 0), "Wyrm Rider", _white);
                    }

                    if (eq.SlotType == SlotType.Magus)
                    {
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 0, 0), "Mage", _white);
                    }

                    if (eq.SlotType == SlotType.Fighter)
                    {
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 1, 0), "Paladin", _white);
                    }

                    if (eq.SlotType == SlotType.Titan)
                    {
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 5, 0), "Juggernaut", _white);
                    }

                    if (eq.SlotType == SlotType.Marksman)
                    {
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 2, 0), "Archer", _white);
                    }

                    if (eq.SlotType == SlotType.Alchemist)
                    {
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 6, 0), "Apothecary", _white);
                    }

                    if (eq.SlotType == SlotType.Lord)
                    {
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 3, 0), "Assassin", _white);
                    }

                    if (eq.SlotType == SlotType.Dragon)
                    {
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 4, 0), "Wyrm Rider", _white);
                    }

                    if (eq.SlotType == SlotType.Priest)
                    {
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 8, 0), "Bishop", _white);
                    }

                    if (eq.SlotType == SlotType.Gladiator)
                    {
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 9, 0), "Gladiator", _white);
                    }

                    if (eq.SlotType == SlotType.MagusPriest)
                    {
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 0, 0), "Mage", _white);
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 8, 0), "Bishop", _white);
                    }

                    if (eq.SlotType == SlotType.FighterGladiator)
                    {
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 1, 0), "Paladin", _white);
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 5, 0), "Juggernaut", _white);
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 9, 0), "Gladiator", _white);
                    }

                    if (eq.SlotType == SlotType.MarksmanAlchemist)
                    {
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 2, 0), "Archer", _white);
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 6, 0), "Apothecary", _white);
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 3, 0), "Assassin", _white);
                        AddLabelWithSprite(TextureManager.GetCharacterSprite("Characters", 4, 0), "Wyrm Rider", _white);
                    }
                }
            }

            // Non-consumable equipment gets a loot-bag icon and a tier label near the bottom edge.
            if (!id.Consumable)
            {
                var base_item = id as EquipmentData;
                if (base_item != null)
                {
                    // BagType selects the icon from LootBags, and the item's Type looks up its
                    // base entry in Items. Both are indexed directly, so absent keys are not
                    // handled here.
                    var item = JalbeVia.Data.GameData.Shared.LootBags[id.BagType];
                    var baseTexture = JalbeVia.Data.GameData.Shared.Items[id.Type];

                    // Icon
                    ItemObject icon = new ItemObject();
                    icon.SetSprite(TextureManager.GetSprite(item.File, item.Index));
                    icon.AlphaOutline = true;
                    icon.ParentAnchor = new Vector2(0f, 1f);
                    icon.Origin = new Vector2(0f, 1f);
                    icon.ScaleAspectHeight(screensize.Y * 0.05f);
                    // The icon sits one icon height plus 40% above the bottom of a screen-height
                    // frame, so for a screen 1000 tall and an icon 50 tall, Y is -930.
                    icon.Position = new Vector3(mobileOffsetX + Prefs.ui_offset_left, -screensize.Y + (icon.ScaledSize.Y * 1.4f), 0f);
                    _gol.AddChild(icon);

                    if (!id.Consumable)
                    {
                        // Tier 0 shows "S", positive tiers show "T" plus the number, -1 Unique and
                        // -2 Relic. Other negative tiers leave the label empty, and Admin
                        // overrides them all.
                        var tier1 = base_item.Tier == 0;
                        var tierUnique = base_item.Tier == -1;
                        var tierRelic = base_item.Tier == -2;
                        var admin = base_item.Admin;

                        var tier_string = "";

                        // Admin items swap the icon for the White_Feather item sprite and set the
                        // two static tier positions, which are shared by every tooltip instance.
                        if (admin)
                        {
                            TierPositionX = 1.4f;
                            TierPositionY = 20.0f;

                            tier_string += "<r>Admin<r/>";
                            baseTexture = JalbeVia.Data.GameData.Shared.Items[(short)JalbeVia.Data.Items.ItemId.White_Feather];
                            icon.SetSprite(TextureManager.GetSprite(baseTexture.File, baseTexture.Index));
                        }
                        else if (base_item.Tier > 0)
                        {
                            tier_string += "T" + base_item.Tier;
                        }
                        else if (tier1)
                        {
                            tier_string += "S";
                        }
                        else if (tierUnique)
                        {
                            tier_string += "<c#1e90ff>Unique<c/>";
                        }
                        else if (tierRelic)
                        {
                            // Relic items swap the icon for loot bag entry 7 and set the static Y
                            // position.
                            TierPositionY = 24f;

                            tier_string += "<c#9A3FD5>Relic<c/>";
                            item = JalbeVia.Data.GameData.Shared.LootBags[7];
                            icon.SetSprite(TextureManager.GetSprite(item.File, item.Index));
                        }

                        LabelNode tier = new LabelNode();
                        tier.Font = GameFont.Jaunt32;
                        tier.Outlined = true;
                        tier.ScaleTo(Size.Y * 0.035f);
                        tier.ParentAnchor = new Vector2(0f, 1f);
                        tier.Origin = new Vector2(0f, 1f);
                        tier.Text = tier_string;
                        // The tier text sits right of the icon by its scaled width plus three
                        // times its X scale, and slightly below its Y.
                        tier.Position = new Vector3((icon.Position.X + (icon.ScaledSize.X) + (icon.Scale.X * 3.0f)), icon.Position.Y - (icon.Scale.Y * 3.0f), 0f);
                        _gol.AddChild(tier);
                    }
                }
            }
        }

        /// <summary>
        /// Frame callback for the item animation. It copies the new frame's texture and source
        /// rectangle onto itemSprite, so the displayed node changes without being rebuilt.
        /// </summary>
        private void SetItemSprite(int id, Sprite sprite)
        {
            GameTexture texture = sprite.Texture;
            Rectangle coords = sprite.Coords;
            itemSprite.Texture = texture;
            itemSprite.Coords = coords;
        }

        /// <summary>
        /// Same as SetItemSprite, for the projectile icon created in the damage row.
        /// </summary>
        private void SetProjSprite(int id, Sprite sprite)
        {
            GameTexture texture = sprite.Texture;
            Rectangle coords = sprite.Coords;
            projSprite.Texture = texture;
            projSprite.Coords = coords;
        }

        /// <summary>
        /// Standard row: text 0.035 of the tooltip height. It is placed below _lastElement by that
        /// element's unscaled height times its scale, plus a 0.0075 * Size.Y gap. With Size.Y 800
        /// the gap is 6 units. The label is registered through AddElement and returned so callers
        /// can keep it for Update.
        /// </summary>
        private LabelNode AddLabel(string text, Color? color = null)
        {
            LabelNode label = new LabelNode();
            label.Font = GameFont.Jaunt32;
            label.Outlined = true;
            label.ScaleTo(Size.Y * 0.035f);
            label.ParentAnchor = new Vector2(0f, 1f);
            label.Origin = new Vector2(0f, 1f);
            label.Color = color ?? _textColor;
            label.Text = text;

            _gol.AddChild(label);

            var mobileOffsetX = Size.Y * Offset_X;
            var posY = _lastElement.Position.Y - (_lastElement.Size.Y * _lastElement.Scale.Y) - Size.Y * 0.005f * 1.5f;

            label.Position = new Vector3(mobileOffsetX + DarzaWindow.WidthOffset, posY, 0f);
            AddElement(label);

            return label;
        }

        /// <summary>
        /// Wraps text in the b3b3b3 colour tag used for row headings, the same grey as _textColor.
        /// </summary>
        private string CreateSubTitle(string text)
        {
            return $"<c#b3b3b3>{text}<c/>";
        }

        /// <summary>
        /// Draws an effect icon, an optional level numeral and a text row. The icon's Y is one row
        /// below _lastElement, raised by three times its exact Y scale. Neither node goes through
        /// AddElement, only ProcessSize, so later rows are positioned from whatever _lastElement
        /// was before this call.
        /// </summary>
        private void AddStatusEffect(Sprite s, StatusEffect effect, byte level, string text, Color? color = null, float spriteSize = 22f, float offset = 0)
        {
            var mobileOffsetX = Size.Y * Offset_X + DarzaWindow.WidthOffset + Prefs.ui_offset_left;
            var posY = _lastElement.Position.Y - (_lastElement.Size.Y * _lastElement.Scale.Y) - Size.Y * 0.005f * 1.5f;

            var statusEffectSprite = new ItemObject();
            statusEffectSprite.SetSprite(s);
            statusEffectSprite.AlphaOutline = true;
            statusEffectSprite.ParentAnchor = new Vector2(0f, 1f);
            statusEffectSprite.Origin = new Vector2(0f, 1f);
            statusEffectSprite.ScaleAspectHeight(Size.Y * 0.04f);
            statusEffectSprite.Position = new Vector3(mobileOffsetX, posY + statusEffectSprite.ExactScale.Y * 3.0f, 0);

            _gol.AddChild(statusEffectSprite);

            ProcessSize(statusEffectSprite, false);

            // Effects listed in No_Roman_Numerals_Effects show no numeral. The rest show their
            // level as a Roman numeral on the icon.
            if (!StatusEffects.No_Roman_Numerals_Effects.Contains(effect))
            {
                var romanNumeral = Utils.GetRomanNumeral(level);

                LabelNode label = new LabelNode();
                label.ForceGameObjectDraw = true;
                label.Font = GameFont.Jaunt32;
                label.Text = romanNumeral;
                label.ScaleTo(14f);
                // Anchored at (0.8, 0.2) of the icon with a fixed text scale of 14, so it does not
                // grow with the tooltip size.
                label.ParentAnchor = new Vector2(0.8f, 0.2f);
                label.Color = new Color(255, 255, 255);
                statusEffectSprite.AddChild(label);
            }

            LabelNode labelText = new LabelNode();
            labelText.Font = GameFont.Jaunt;
            labelText.Bold = true;
            labelText.ScaleTo(Size.Y * 0.035f);
            labelText.ParentAnchor = new Vector2(0f, 1f);
            labelText.Origin = new Vector2(0f, 1f);
            labelText.Color = color ?? _textColor;
            labelText.Text = text;
            // The text starts 5 units plus offset right of the icon and is shifted vertically by
            // half of (12 minus the icon height) to line up with the icon.
            labelText.Position = statusEffectSprite.Position + new Vector3(statusEffectSprite.ScaledSize.X + 5f + offset, (-statusEffectSprite.ScaledSize.Y + 12f) * 0.5f, 0f);

            _gol.AddChild(labelText);
            ProcessSize(labelText, false);
        }

        /// <summary>
        /// Same layout as AddStatusEffect without the level numeral, used for damaging lingers with
        /// a particle sprite.
        /// </summary>
        private void AddLingerDamage(Sprite s, string text, Color? color = null, float spriteSize = 22f, float offset = 0)
        {
            var mobileOffsetX = Size.Y * Offset_X + DarzaWindow.WidthOffset + Prefs.ui_offset_left;
            var posY = _lastElement.Position.Y - (_lastElement.Size.Y * _lastElement.Scale.Y) - Size.Y * 0.005f * 1.5f;

            var lingerDamageSprite = new ItemObject();
            lingerDamageSprite.SetSprite(s);
            lingerDamageSprite.AlphaOutline = true;
            lingerDamageSprite.ParentAnchor = new Vector2(0f, 1f);
            lingerDamageSprite.Origin = new Vector2(0f, 1f);
            lingerDamageSprite.ScaleAspectHeight(Size.Y * 0.04f);
            lingerDamageSprite.Position = new Vector3(mobileOffsetX, posY + lingerDamageSprite.ExactScale.Y * 3.0f, 0);

            _gol.AddChild(lingerDamageSprite);

            ProcessSize(lingerDamageSprite, false);

            LabelNode labelText = new LabelNode();
            labelText.Font = GameFont.Jaunt;
            labelText.Bold = true;
            labelText.ScaleTo(Size.Y * 0.035f);
            labelText.ParentAnchor = new Vector2(0f, 1f);
            labelText.Origin = new Vector2(0f, 1f);
            labelText.Color = color ?? _textColor;
            labelText.Text = text;
            labelText.Position = lingerDamageSprite.Position + new Vector3(lingerDamageSprite.ScaledSize.X + 5f + offset, (-lingerDamageSprite.ScaledSize.Y + 12f) * 0.5f, 0f);

            _gol.AddChild(labelText);
            ProcessSize(labelText, false);
        }

        /// <summary>
        /// Adds a class portrait with its name beside it. The sprite is placed from _lastElement
        /// and registered as an element, so the name label is then positioned from the sprite
        /// rather than the previous row.
        /// </summary>
        private void AddLabelWithSprite(Sprite s, string text, Color? color = null)
        {
            var posY = _lastElement.Position.Y - (_lastElement.Size.Y * _lastElement.Scale.Y) - Size.Y * 0.004f * 1.5f;

            var spriteObj = new ItemObject();
            spriteObj.SetSprite(s);
            spriteObj.AlphaOutline = true;
            spriteObj.ParentAnchor = new Vector2(0f, 1f);
            spriteObj.Origin = new Vector2(0f, 1f);
            spriteObj.ScaleAspectHeight(Size.Y * 0.04f);
            _gol.AddChild(spriteObj);

            var mobileOffsetX = Size.Y * Offset_X;
            var posY2 = _lastElement.Position.Y - (_lastElement.Size.Y * _lastElement.Scale.Y) - Size.Y * 0.005f * 1.5f;

            // Placed like an AddLabel row but lowered by 12 units in Y compared with the plain
            // gap.
            spriteObj.Position = new Vector3(mobileOffsetX + DarzaWindow.WidthOffset, posY2 + 12f, 0f);
            AddElement(spriteObj);

            LabelNode label = new LabelNode();
            label.Font = GameFont.Jaunt32;
            label.Outlined = true;
            label.ScaleTo(Size.Y * 0.035f);
            label.ParentAnchor = new Vector2(0f, 1f);
            label.Origin = new Vector2(0f, 1f);
            label.Color = color ?? _textColor;
            label.Text = text;

            _gol.AddChild(label);

            if (first)
            {
                posY -= 15f;
                first = false;
            }

            // The name sits 11 units right of the portrait and is lowered by 12 times the
            // portrait's exact Y scale. It is registered, so the next class row stacks below it.
            label.Position = spriteObj.Position + new Vector3(spriteObj.ScaledSize.X + 11f, -spriteObj.ExactScale.Y * 12f, 0f);
            AddElement(label);
        }

        /// <summary>
        /// Places text on the same Y as _lastElement, starting 1.37 of that element's scaled width
        /// plus Prefs.ui_offset_left to the right. It is not registered, so the next row still
        /// stacks under the element it follows.
        /// </summary>
        private void AddLabelInFrontSameLine(string text, float size, Color? color = null)
        {
            LabelNode label = new LabelNode();
            label.Font = GameFont.Jaunt32;
            label.Outlined = true;
            label.ScaleTo(size);
            label.ParentAnchor = new Vector2(0f, 1f);
            label.Origin = new Vector2(0f, 1f);
            label.Color = color ?? _textColor;
            label.Text = text;

            var mobileOffsetX = Size.Y * Offset_X;
            var mobileOffsetY = _lastElement.Position.Y;

            label.Position = new Vector3(mobileOffsetX + Prefs.ui_offset_left + (_lastElement.ScaledSize.X * 1.37f), mobileOffsetY, 0f);

            _gol.AddChild(label);
        }

        /// <summary>
        /// Like AddLabel but with smaller text (0.03 of height) and a wider gap of 0.0105 * Size.Y.
        /// </summary>
        private void AddLabelChild(string text, Color? color = null)
        {
            LabelNode label = new LabelNode();
            label.Font = GameFont.Jaunt32;
            label.Outlined = true;
            label.ScaleTo(Size.Y * 0.03f);
            label.ParentAnchor = new Vector2(0f, 1f);
            label.Origin = new Vector2(0f, 1f);
            label.Color = color ?? _textColor;
            label.Text = text;

            _gol.AddChild(label);

            var mobileOffsetX = Size.Y * Offset_X;
            var posY = _lastElement.Position.Y - (_lastElement.Size.Y * _lastElement.Scale.Y) - Size.Y * 0.007f * 1.5f;

            label.Position = new Vector3(mobileOffsetX + DarzaWindow.WidthOffset, posY, 0f);
            AddElement(label);
        }

        /// <summary>
        /// Flow layout: each entry follows _lastElement on the same line after a Content_Spacing
        /// gap. It wraps to the left margin one row lower when its right edge would pass Size.X.
        /// With Size.X 400, an entry starting at 350 that is 80 wide wraps.
        /// </summary>
        private void AddContent(string text, Color color)
        {
            LabelNode label = new LabelNode();

            label.Font = GameFont.Jaunt32;
            label.Outlined = true;
            label.ScaleTo(Size.Y * Content_Size);
            label.ParentAnchor = new Vector2(0f, 1f);
            label.Origin = new Vector2(0f, 1f);
            label.Color = color;
            label.Text = text;

            _gol.AddChild(label);

            var mobileOffsetX = Size.Y * Offset_X;

            var posX = _lastElement.Position.X + (_lastElement.Size.X * _lastElement.Scale.X) + Size.Y * Content_Spacing;
            var posY = _lastElement.Position.Y;

            if (posX + (label.Size.X * label.Scale.X) > Size.X)
            {
                posY -= (_lastElement.Size.Y * _lastElement.Scale.Y) + Size.Y * Content_Spacing;
                posX = mobileOffsetX + DarzaWindow.WidthOffset;
            }

            label.Position = new Vector3(posX, posY, 0f);
            AddElement(label);
        }

        /// <summary>
        /// Returns false for anything that is not an Item; otherwise it compares the other item's
        /// hash with the hash held by the base class.
        /// </summary>
        public override bool ValueEquals(object other)
        {
            if (!(other is Item item))
            {
                return false;
            }

            return GetHash(item) == _hash;
        }

        /// <summary>
        /// Equality of tooltips rests on Item.GetHashCode, so two items with equal hashes count as
        /// the same tooltip value.
        /// </summary>
        protected override int GetHash(Item value)
        {
            return value.GetHashCode();
        }

        /// <summary>
        /// Prints one row per non-zero stat in UI order, adding flat affix bonuses and showing the
        /// bonus in brackets. The header row is written just before the first stat row, so items
        /// with no stats get no header.
        /// </summary>
        private void CreateItemStatIncreases(EquipmentData equip)
        {
            // Local flag that shadows the field of the same name; it only tracks whether the
            // header has been written during this call.
            bool first = false;

            // Eight slots, one per entry in Stats. PlayerStatUIOrder maps each index to the stat
            // shown in that position.
            for (int i = 0; i < 8; i++)
            {
                var key = PlayerStatUIOrder.GetPlayerStat(i);
                // Stats absent from StatIncrease leave amount at its default of 0, so only the
                // affix can make them appear.
                _item.Data.StatIncrease.TryGetValue(key, out var amount);

                var affix_percent = 0;

                string affixColor = string.Empty;

                if (_item.AffixType > 0)
                {
                    var affix = _item.Affix;

                    affixColor = AffixColors[affix.Tier];

                    switch (key)
                    {
                        case PlayerStat.Health:
                            // Affix bonuses are cast to short and added to the base amount. The
                            // raw affix value is kept separately so the bracketed bonus can be
                            // printed.
                            amount += (short)affix.Health;
                            affix_percent = affix.Health;
                            break;
                        case PlayerStat.Mana:
                            amount += (short)affix.Mana;
                            affix_percent = affix.Mana;
                            break;
                        case PlayerStat.Speed:
                            amount += (short)affix.Speed;
                            affix_percent = affix.Speed;
                            break;
                        case PlayerStat.Dexterity:
                            amount += (short)affix.Dexterity;
                            affix_percent = affix.Dexterity;
                            break;
                        case PlayerStat.Armor:
                            amount += (short)affix.Armor;
                            affix_percent = affix.Armor;
                            break;
                        case PlayerStat.Attack:
                            amount += (short)affix.Attack;
                            affix_percent = affix.Attack;
                            break;
                        case PlayerStat.Vitality:
                            amount += (short)affix.Vitality;
                            affix_percent = affix.Vitality;
                            break;
                        case PlayerStat.Wisdom:
                            amount += (short)affix.Wisdom;
                            affix_percent = affix.Wisdom;
                            break;
                    }

                }

                // A stat whose base and affix cancel out, or that is absent, produces no row.
                if (amount != 0)
                {
                    var positive = amount > 0;

                    if (!first)
                    {
                        first = true;

                        // Consumables other than pets are labelled "On Use:", and everything else
                        // "On Equip:".
                        string header = _item.Data.Consumable && _item.Data is not PetData ? "On Use:" : "On Equip:";
                        AddLabel(CreateSubTitle(header), null);
                    }

                    if (affix_percent != 0)
                    {
                        var positive_affix = affix_percent > 0;
                        var affix = positive_affix ? "+" : "-";
                        var affixAmount = $"{affix}{Math.Abs(affix_percent)}";
                        // Base Att 5 plus an affix Attack of 2 prints "+7 Att (+2)" in green, with
                        // the bracket in the affix tier colour.
                        AddLabel($"{(positive ? '+' : '-')}{Math.Abs(amount)} {Stats[key]} <c#{affixColor}>({affixAmount})<c/>", (positive ? _green : _red));
                    }
                    else
                    {
                        AddLabel($"{(positive ? '+' : '-')}{Math.Abs(amount)} {Stats[key]}", (positive ? _green : _red));
                    }
                }
            }
        }

        /// <summary>
        /// Runs the base update, then refreshes every stored label with current player stats so the
        /// numbers follow gear changes while the tooltip is open.
        /// </summary>
        public override void Update(ClientTime time)
        {
            base.Update(time);

            UpdateCooldownText();
            UpdateAbilityCostText();
            UpdateRestoreHp();
            UpdateRestoreMp();
        }

        /// <summary>
        /// Recomputes the cooldown as the constructor does. It writes to _cooldown without a null
        /// test and relies on the constructor having created that label under the same
        /// EquipmentData and Cooldown &gt; 0 conditions.
        /// </summary>
        private void UpdateCooldownText()
        {
            var equip = _data as EquipmentData;
            if (equip == null)
            {
                return;
            }

            if (equip.Cooldown > 0)
            {
                var cooldown = equip.Cooldown;

                if (World.Shared?.Player != null)
                {
                    var speed = World.Shared.Player.CalculateAbilitySpeedWithout(_value.Data.SlotType);
                    speed += _value.AbilitySpeed;
                    cooldown -= cooldown * speed;
                }

                var text = CreateSubTitle("Cooldown: ") + $"{cooldown:n2}" + "s";
                _cooldown.Text = text;
            }
        }

        /// <summary>
        /// Recomputes abilityCost with the constructor's rules: 1 when there is no player,
        /// otherwise the player's value without this slot plus the item's own.
        /// </summary>
        private void UpdateAbilityCostText()
        {
            var equip = _data as EquipmentData;
            if (equip == null)
            {
                return;
            }


            float abilityCost = 1f;

            if (World.Shared?.Player != null)
            {
                abilityCost = World.Shared.Player.CalculateAbilityCostWithout(_value.Data.SlotType);
                abilityCost += _value.AbilityCost;
            }

            if (_manaCost != null)
            {
                var manaCost = equip.ManaCost;
                // Mana cost is reduced only when a player exists, matching the constructor, so the
                // text stays the base cost otherwise.
                manaCost = World.Shared?.Player != null ? (short)(manaCost - (manaCost * abilityCost)) : manaCost;
                var text = $"{CreateSubTitle("Mana Cost:")} <c#965285>{manaCost}<c/>";
                _manaCost.Text = text;
            }

            if (_healthCost != null)
            {
                var healthCost = equip.HealthCost;
                healthCost = (short)(healthCost - (healthCost * abilityCost));
                if (healthCost > 0)
                {
                    // The text is rebuilt without the " current" suffix used by the constructor.
                    // If the reduced cost falls to 0, the label keeps its previous text.
                    var text = $"{CreateSubTitle("Health Cost:")} <c#B2334D>{healthCost}<c/>";

                    if (_item.Affix != null && healthCost != equip.HealthCost)
                    {
                        var affixColor = AffixColors[_item.Affix.Tier];
                        float tempDamageValue = abilityCost;
                        var affixDamage = tempDamageValue > 0 ? "+" : "-";
                        text += " " + $"<c#{affixColor}>({affixDamage}{MathF.Abs(tempDamageValue) * 100f:###}%)<c/>";
                    }

                    _healthCost.Text = text;
                }
            }

            if (_healthCostPercent != null)
            {
                var healthCostPercent = equip.HealthCostPercent;
                healthCostPercent = healthCostPercent - (healthCostPercent * abilityCost);
                if (healthCostPercent > 0)
                {
                    var text = $"{CreateSubTitle("Health Cost Percent:")} <c#B2334D>{healthCostPercent * 100f:###}%<c/>";

                    if (_item.Affix != null && !Utils.Equals(healthCostPercent, equip.HealthCostPercent))
                    {
                        var affixColor = AffixColors[_item.Affix.Tier];
                        float tempDamageValue = abilityCost;
                        var affixDamage = tempDamageValue > 0 ? "+" : "-";
                        text += " " + $"<c#{affixColor}>({affixDamage}{MathF.Abs(tempDamageValue) * 100f:###}%)<c/>";
                    }

                    _healthCostPercent.Text = text;
                }
            }
        }

        /// <summary>
        /// Only changes the text while a player exists. With no player the constructor's base
        /// figure stays on screen.
        /// </summary>
        private void UpdateRestoreHp()
        {
            if (_restoreHp == null)
            {
                return;
            }

            int hp_amount = _data.RestoreHp;

            if (World.Shared?.Player != null)
            {
                var eff = World.Shared.Player.CalculatePotionEfficacyWithout(_value.Data.SlotType);
                eff += _value.PotionEfficacy;
                hp_amount += (int)(_data.RestoreHp * eff);

                _restoreHp.Text = $"Restores <c#14CC2C>+{hp_amount} HP<c/>";

            }
        }

        /// <summary>
        /// Mirror of UpdateRestoreHp for RestoreMp and _restoreMp.
        /// </summary>
        private void UpdateRestoreMp()
        {
            if (_restoreMp == null)
            {
                return;
            }

            int mp_amount = _data.RestoreMp;

            if (World.Shared?.Player != null)
            {
                var eff = World.Shared.Player.CalculatePotionEfficacyWithout(_value.Data.SlotType);
                eff += _value.PotionEfficacy;
                mp_amount += (int)(_data.RestoreMp * eff);

                _restoreMp.Text = $"Restores <c#14CC2C>+{mp_amount} MP<c/>";
            }
        }
    }
}
