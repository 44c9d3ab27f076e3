/*
 * Builds the hover tooltip for one item: an icon, a name, an optional affix line and a
 * description, then rows picked by the item's data type (equipment, stat booster, mystery box,
 * banner or anything else), and finally the shared restore, stacking, binding and claim rows. The
 * constructor calls the builders in a fixed order. Each new row is placed relative to
 * _lastElement, and the first one also uses the _firstLabel gap, so moving a call moves its rows.
 * Almost every element goes into the _gol layer through the Add* helpers and is passed to
 * ProcessSize right after being added; the mystery-box grid goes into _golCentered. Labels whose
 * numbers depend on the local player's modifiers are kept in fields and rewritten on every Update,
 * next to the item animation.
 */
using JalbeVia.Data;
using JalbeVia.Data.Containers;
using JalbeVia.Data.Items;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Components;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using System;
using JalbeVia.Structures;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;

namespace FensaLia.Darza.Game.UI.Desktop.Tooltips
{
    /// <summary>
    /// Keyed on Item through DesktopTooltip&lt;Item&gt;; ValueEquals and GetHash below decide
    /// whether an incoming object matches the stored _hash.
    /// </summary>
    public class DesktopItemTooltip : DesktopTooltip<Item>
    {
        /// <summary>
        /// Target height of the main icon. The text scales are derived from it: the name uses 0.7 ×
        /// 34 = 23.8, and the affix and description use 0.52 × 34 = 17.68.
        /// </summary>
        private const int ItemSize = 34;
        /// <summary>
        /// _green and _red color every signed stat row (boosters, pet stats and equipment
        /// increases): green when the value is positive, red otherwise.
        /// </summary>
        private static readonly Color _red = new Color(255, 30, 20, 255);
        private static readonly Color _green = new Color(20, 204, 44, 255);

        /// <summary>
        /// _unusuable tints the class rows in the unequippable branch of CreateUsableTooltip;
        /// _soulbound colors both the Character-bound and the Soulbound rows.
        /// </summary>
        private static readonly Color _unusuable = ColorUtils.GetColor(0xFF4C4C);
        private static readonly Color _soulbound = ColorUtils.GetColor("#A567E0");

        private static readonly Color _textColor = new Color(255, 255, 255);

        /// <summary>
        /// Colors for the flag rows. _eventItem is also reused for the on-hit effect rows and for
        /// the Prevents Death row.
        /// </summary>
        private static readonly Color _divineObject = new Color(21, 86, 191);
        private static readonly Color _eventReward = new Color(32, 216, 155);
        private static readonly Color _eventItem = new Color(233, 177, 27);
        private static readonly Color _questItem = new Color(109, 104, 216);
        private static readonly Color _craftingMaterial = new Color(176, 129, 79);
        private static readonly Color _reanimates = new Color(92, 92, 242);
        private static readonly Color _emoteItem = new Color(255, 202, 0);
        private static readonly Color _titleItem = new Color(174, 205, 174);

        /// <summary>
        /// ContentScale is the text height of ordinary rows. MaxX is the right edge past which
        /// AddContent wraps a word. OffsetX is the horizontal inset used for the name, affix and
        /// description.
        /// </summary>
        const float ContentSpacing = 3;
        const float ContentScale = 18;
        const float MaxX = 238;
        const float OffsetX = 5f;

        /// <summary>
        /// Short stat names used in every stat row. Indexing a PlayerStat that has no entry here
        /// throws KeyNotFoundException, so any stat that can appear in StatIncrease or Boosts needs
        /// a key.
        /// </summary>
        private static readonly Dictionary<PlayerStat, string> Stats = new Dictionary<PlayerStat, string>
        {
                {PlayerStat.Health, "HP" },
                {PlayerStat.Mana, "MP" },
                {PlayerStat.Attack, "ATT" },
                {PlayerStat.Armor, "ARM" },
                {PlayerStat.Dexterity, "DEX" },
                {PlayerStat.Speed, "SPD" },
                {PlayerStat.Vitality, "VIT" },
                {PlayerStat.Wisdom, "WIS" }
        };

        /// <summary>
        /// Markup color per affix tier, looked up by Affix.Tier. It colors the affix name and every
        /// affix-derived suffix. A tier that is not one of these seven keys throws wherever an
        /// affix is shown.
        /// </summary>
        private static readonly Dictionary<short, string> AffixColors = new Dictionary<short, string>
        {
            { 1, "CC4444" },
            { 2, "cc5500" },
            { 3, "00CC66" },
            { 4, "00aacc" },
            { 5, "ff008b" },
            { -1, "FF0000" },
            { -2, "FF0000" }
        };

        /// <summary>
        /// Cached value.Data, so every builder reads the item definition from one place.
        /// </summary>
        private readonly ItemData _data;

        /// <summary>
        /// _gol holds nearly every element and is sized to the window in SetDescriptionSize.
        /// _golCentered only receives the mystery-box icons and their percent labels.
        /// </summary>
        private GameObjectLayer _gol;
        private GameObjectLayer _golCentered;
        private LabelNode _itemDescription;
        private LabelNode _itemName;
        private LabelNode _itemAffix;
        /// <summary>
        /// _projSprite exists only for non-bomb projectiles; SetProjSprite writes into it when the
        /// projectile animation changes frame.
        /// </summary>
        private ItemObject _itemSprite;
        private ItemObject _projSprite;
        private Animation _itemAnimation;
        private Animation _projectileAnimation;

        /// <summary>
        /// _item is the same object as the base _value. The builders read affixes and the shiny
        /// flag from _item, and the player-modifier values from _value.
        /// </summary>
        private Item _item;
        /// <summary>
        /// Labels that Update rewrites each frame. Each one stays null when its row was never
        /// created, and the Update helpers check for that before touching it.
        /// </summary>
        private LabelNode _cooldown;
        private LabelNode _manaCost;
        private LabelNode _healthCost;
        private LabelNode _healthCostPercent;
        private LabelNode _restoreHp;
        private LabelNode _restoreMp;
        /// <summary>
        /// _firstLabel adds a one-time extra gap of 15 before the first row placed by AddLabel,
        /// AddLabelInFrontSameLine, AddLabelNoNewline or the tier marker, and is then cleared.
        /// </summary>
        private bool _firstLabel = true;
        /// <summary>
        /// _usable drives the red frame, blocks the unique and relic window colors, and selects the
        /// unequippable class list.
        /// </summary>
        private bool _usable = true;

        /// <summary>
        /// owns is only read by CreateMiscTooltip, where it gates the Double Click to Use row and
        /// the single or unlimited use note.
        /// </summary>
        public DesktopItemTooltip(Item value, bool owns = true) : base(value)
        {
            _item = value;
            _data = value.Data;

            // Init must run first because it creates _gol, which the icon, name and description
            // are added to.
            Init(value);
            // The icon comes before the name because the name is positioned from
            // _itemSprite.Position.
            CreateItemSprite();

            // The name comes before the description because CreateItemName creates _itemAffix, and
            // the description is placed under it when it exists.
            CreateItemName();
            CreateItemDescription();

            // Flag rows such as Event Item or Quest Item always appear above the type-specific
            // body.
            CreateSpecialLabels();

            // Each branch ends with CreateMiscTooltip, so restore, stack, binding and claim rows
            // follow the type body. Equipment adds the loot-bag tier marker last, measured from
            // whatever row came before it.
            switch (_data) {
                case EquipmentData equip:
                    CreateEquipmentTooltip(equip);
                    CreateMiscTooltip(value, owns);
                    CreateTierTooltip(equip);
                    break;

                case StatBoosterData booster:
                    CreateStatboosterTooltip(booster);
                    CreateMiscTooltip(value, owns);
                    break;

                case MysteryBoxData mysteryBox:
                    CreateMysteryBoxTooltip(mysteryBox);
                    CreateMiscTooltip(value, owns);
                    break;

                case BannerData banner:
                    CreateBannerTooltip(banner);
                    CreateMiscTooltip(value, owns);
                    break;

                default:
                    CreateMiscTooltip(value, owns);
                    break;
            }

            // Runs after every row so the description can wrap to the final window width.
            SetDescriptionSize();
        }

        private void Init(Item value)
        {
            // Default gray frame. It is replaced by red just below, or later by the unique or
            // relic color in CreateTierTooltip, which only happens while _usable is true.
            SetWindowColor(UIColors.AccentGray);

            //Red Color for items non-usable
            if (World.Shared.Player != null && !World.Shared.Player.Usable(value)) {
                // Only reached when a player is loaded and reports the item as unusable. With no
                // player the item keeps counting as usable.
                _usable = false;
                SetWindowColor(ColorUtils.GetColor("#CC0000"));
            }

            // Seeds sizing with an empty node 250 wide and 0 high before any real content is
            // measured.
            ProcessSize(new Node {
                Size = new Vector2(250, 0)
            }, false);

            // _gol shares the (0,1) parent anchor and origin used by the rows placed in it.
            _gol = new GameObjectLayer();
            _gol.ParentAnchor = new Vector2(0, 1);
            _gol.Origin = new Vector2(0, 1);
            AddChild(_gol);

            // _golCentered sets only a parent anchor and an X of 0; the grid cells added to it
            // later set their own origins.
            _golCentered = new GameObjectLayer();
            _golCentered.ParentAnchor = new Vector2(0, 1);
            _golCentered.Position.X = 0;
            AddChild(_golCentered);
        }

        private void CreateItemSprite()
        {
            _itemSprite = new ItemObject();
            // Skins draw from the character sheet using Index directly; every other item uses the
            // item sheet with Index cast to int.
            _itemSprite.SetSprite(_data is SkinData
                ? TextureManager.GetCharacterSprite(_data.File, _data.Index)
                : TextureManager.GetSprite(_data.File, (int)_data.Index), false);
            // Outline on, and anchor and origin at (0,1) like every left-aligned row, so the later
            // position offsets are measured from the same corner.
            _itemSprite.AlphaOutline = true;
            _itemSprite.ParentAnchor = new Vector2(0, 1);
            _itemSprite.Origin = new Vector2(0, 1);
            // Only the height is fixed at 34. The width follows the sprite's aspect ratio, so a
            // wide sprite ends up wider than 34.
            _itemSprite.ScaleAspectHeight(ItemSize);
            _gol.AddChild(_itemSprite);
            // The icon is measured before any text so the window already accounts for it.
            ProcessSize(_itemSprite, false);

            //Mask
            if (_data is TextileData textile) {
                // Both masks take the same textile value.
                _itemSprite.Mask1 = textile.Textile;
                _itemSprite.Mask2 = textile.Textile;
            }

            //Animated
            if (_data.Textures.Length > 0) {
                // Animated items replace the static frame. Texture slot 1 is used for shiny items
                // and slot 0 otherwise, so a shiny animated item needs at least two Textures
                // entries.
                var texture = _item.Shiny ? 1 : 0;
                _itemAnimation = new Animation(_data.File, _data.Textures[texture], _data);
                // The attack state is played. FrameIncremented then copies each new frame into
                // _itemSprite through SetItemSprite, and Update advances _itemAnimation every
                // frame.
                _itemAnimation.SetState(AnimationState.Attack, false);
                _itemAnimation.FrameIncremented = SetItemSprite;
                _itemSprite.SetSprite(_itemAnimation.Current, false);
            }
        }

        /// <summary>
        /// Callback for _itemAnimation. It copies only the texture and coords of the new frame, so
        /// the scale and position set in CreateItemSprite stay; id is ignored.
        /// </summary>
        private void SetItemSprite(int id, Sprite sprite)
        {
            var texture = sprite.Texture;
            var coords = sprite.Coords;
            _itemSprite.Texture = texture;
            _itemSprite.Coords = coords;
        }

        private void SetProjSprite(int id, Sprite sprite)
        {
            // Same frame copy as SetItemSprite, but into _projSprite, for the projectile
            // animation.
            var texture = sprite.Texture;
            var coords = sprite.Coords;
            _projSprite.Texture = texture;
            _projSprite.Coords = coords;
        }

        private void CreateItemName()
        {
            _itemName = new LabelNode();
            _itemName.ParentAnchor = new Vector2(0, 1);
            _itemName.Origin = new Vector2(0, 1);
            _itemName.Font = GameFont.Jaunt;
            _itemName.Bold = true;
            // Name text is 0.7 × ItemSize = 23.8 high, bold, white.
            _itemName.ScaleTo(ItemSize * 0.7f);
            _itemName.Color = _textColor;

            // The title shows the item's Id.
            _itemName.Text = _data.Id;
            // X is 34 + 5 + 3 = 42 to the right of the icon. Y is −17 + (height − 4) / 2, which
            // centers the label against the 34-high icon; a 24-high label, for example, lands at
            // −17 + 10 = −7.
            _itemName.Position = _itemSprite.Position + new Vector3(
                ItemSize + OffsetX + 3,
                -ItemSize * 0.5f + (_itemName.ScaledSize.Y - 4) * 0.5f, 0);

            _gol.AddChild(_itemName);
            ProcessSize(_itemName, false);

            // Only equipment with a positive AffixType gets the affix row. From here on,
            // _item.Affix is read without a null check, and its Tier must be a key of AffixColors.
            if (_data is EquipmentData && _item.AffixType > 0) {
                //Adds Affix to the tooltip if the Item is an Equipment
                _itemAffix = new LabelNode();
                _itemAffix.ParentAnchor = new Vector2(0, 1);
                _itemAffix.Origin = new Vector2(0, 1);
                _itemAffix.Font = GameFont.Jaunt;
                _itemAffix.Bold = true;
                _itemAffix.ScaleTo(ItemSize * 0.52f);
                // The affix name takes its tier color, and its text is the affix Id.
                _itemAffix.Color = ColorUtils.GetColor(AffixColors[_item.Affix.Tier]);
                _itemAffix.Text = _item.Affix.Id;
                // Placed under the icon at (5, −39) from the icon position, since 34 + 5 = 39.
                _itemAffix.Position = _itemSprite.Position + new Vector3(
                    OffsetX,
                    -ItemSize - OffsetX, 0);

                _gol.AddChild(_itemAffix);
                ProcessSize(_itemAffix, false);
            }
        }

        private void CreateItemDescription()
        {
            // Default spot is the same (5, −39) under the icon that the affix label uses.
            var refHeight = _itemSprite.Position + new Vector3(
                OffsetX,
                -ItemSize - OffsetX, 0);

            // With an affix row, the description moves down by that label's scaled height plus 5,
            // so the two lines do not overlap.
            if (_itemAffix != null) {
                //If the Item has affix, we set the position accordingly from the Affix
                refHeight = _itemAffix.Position - new Vector3(0, _itemAffix.ScaledSize.Y + 5f, 0);
            }

            _itemDescription = new LabelNode();
            _itemDescription.Font = GameFont.Jaunt;
            _itemDescription.Color = new Color(150, 150, 150);

            _itemDescription.ParentAnchor = new Vector2(0, 1);
            _itemDescription.Origin = new Vector2(0, 1);

            // 17.68-high gray text, placed at the reference point chosen above.
            _itemDescription.ScaleTo(ItemSize * 0.52f);
            _itemDescription.Position = refHeight;

            // The wrap width leaves 22 units at the right of the window. SetDescriptionSize
            // repeats this once the window has reached its final width.
            _itemDescription.ScaledParagraphWidth = _window.Size.X - _itemDescription.Position.X - 22;
            _itemDescription.Text = _data.Description;
            _gol.AddChild(_itemDescription);
            ProcessSize(_itemDescription, false);

            // SubDesc row in the item's own RGB. The three-component Color constructor makes it
            // fully opaque whatever alpha _data.Color has.
            AddLabel(_data.SubDesc,
                new Color(_data.Color.R, _data.Color.G, _data.Color.B));
        }

        private void CreateSpecialLabels()
        {
            // The flags are independent, so an item can show several of these rows, always in this
            // order. Emote items get both the unlocker row and, last, the command row.
            if (_data.EventItem) {
                AddLabel("Event Item", _eventItem);
            }

            if (_data.QuestItem) {
                AddLabel("Quest Item", _questItem);
            }

            if (_data.CraftingMaterial) {
                AddLabel("Crafting Material", _craftingMaterial);
            }

            if (_data.Emote) {
                AddLabel("Emote Unlocker", _emoteItem);
            }

            if (_data.GivesTitle) {
                AddLabel("Title Unlocker", _titleItem);
            }

            if (_data.Emote) {
                AddLabel("<c#0x94eadf>Command:<c/> /" + _data.EmoteCommand);
            }
        }

        //Start of Body Creation of Tooltips
        private void CreateEquipmentTooltip(EquipmentData equip)
        {
            // Order of the equipment body: divine and event flags, projectile stats, ability costs
            // and effects, stat increases, affix percentage rows, the reanimate row, then the
            // class list.
            CreateEquipmentSpecialLabels(equip);

            //Projectiles
            if (equip.Projectiles.Length > 0)
                //Creates the Projectile Label with values, including Rate of Fire and Effects
                CreateProjectilesTooltip(equip);

            // CreateAbilityTooltip is called for all equipment, but it only adds rows for positive
            // costs or cooldown and for non-empty Effects or Lingers.
            CreateAbilityTooltip(equip);

            // Stat increases come after the ability rows and before the affix percentage rows.
            CreateItemStatIncreases(equip);

            // ProjectileSize is a multiplier where 1 means no change, so 1 is subtracted before
            // display. For example, 1.15 shows as +15% and 0.9 shows as −10%; n0 rounds to a whole
            // percent.
            if (_item.Affix is { } && !JalbeVia.Tools.Utils.Equals(1d, _item.Affix.ProjectileSize)) {
                var num = _item.Affix.ProjectileSize - 1;
                var sign = num > 0 ? "+" : "-";
                var affix = AffixColors[_item.Affix.Tier];
                var numaffix = $"<c#{affix}>Projectile Size: {sign}{Math.Abs(num) * 100:n0}%<c/>";

                AddLabel($"{numaffix}");
            }

            // The remaining percentage affixes are offsets from 0, so 0.2 shows as +20% and −0.1
            // as −10%. Each row appears only when Utils.Equals reports the value differs from 0,
            // and each uses the tier color.
            if (_item.Affix is { } && !JalbeVia.Tools.Utils.Equals(0, _item.Affix.AbilitySpeed)) {
                var num = _item.Affix.AbilitySpeed;
                var sign = num > 0 ? "+" : "-";
                var affix = AffixColors[_item.Affix.Tier];
                var numaffix = $"<c#{affix}>Ability Speed: {sign}{Math.Abs(num) * 100:n0}%<c/>";

                AddLabel($"{numaffix}");
            }

            if (_item.Affix is { } && !JalbeVia.Tools.Utils.Equals(0, _item.Affix.AbilityCost)) {
                var num = _item.Affix.AbilityCost;
                var sign = num > 0 ? "+" : "-";
                var affix = AffixColors[_item.Affix.Tier];
                var numaffix = $"<c#{affix}>Ability Cost: {sign}{Math.Abs(num) * 100:n0}%<c/>";

                AddLabel($"{numaffix}");
            }

            if (_item.Affix is { } && !JalbeVia.Tools.Utils.Equals(0, _item.Affix.EffectRadius)) {
                var num = _item.Affix.EffectRadius;
                var sign = num > 0 ? "+" : "-";
                var affix = AffixColors[_item.Affix.Tier];
                var numaffix = $"<c#{affix}>Effect Radius: {sign}{Math.Abs(num) * 100:n0}%<c/>";

                AddLabel($"{numaffix}");
            }

            if (_item.Affix is { } && !JalbeVia.Tools.Utils.Equals(0, _item.Affix.StatusDuration)) {
                var num = _item.Affix.StatusDuration;
                var sign = num > 0 ? "+" : "-";
                var affix = AffixColors[_item.Affix.Tier];
                var numaffix = $"<c#{affix}>Status Duration: {sign}{Math.Abs(num) * 100:n0}%<c/>";

                AddLabel($"{numaffix}");
            }

            if (_item.Affix is { } && !JalbeVia.Tools.Utils.Equals(0, _item.Affix.PotionEfficacy)) {
                var num = _item.Affix.PotionEfficacy;
                var sign = num > 0 ? "+" : "-";
                var affix = AffixColors[_item.Affix.Tier];
                var numaffix = $"<c#{affix}>Potion Efficacy: {sign}{Math.Abs(num) * 100:n0}%<c/>";

                AddLabel($"{numaffix}");
            }

            // HP and MP on kill are whole amounts. They are compared against 0 as floats and
            // printed without the ×100 percent scaling.
            if (_item.Affix is { } && !JalbeVia.Tools.Utils.Equals(0f, (float)_item.Affix.HealthOnKill)) {
                var num = _item.Affix.HealthOnKill;
                var sign = num > 0 ? "+" : "-";
                var affix = AffixColors[_item.Affix.Tier];
                var numaffix = $"<c#{affix}>{sign}{num} HP on Kill<c/>";

                AddLabel($"{numaffix}");
            }

            if (_item.Affix is { } && !JalbeVia.Tools.Utils.Equals(0f, (float)_item.Affix.ManaOnKill)) {
                var num = _item.Affix.ManaOnKill;
                var sign = num > 0 ? "+" : "-";
                var affix = AffixColors[_item.Affix.Tier];
                var numaffix = $"<c#{affix}>{sign}{num} MP on Kill<c/>";

                AddLabel($"{numaffix}");
            }

            // Shown in the event-item color whenever the equipment reanimates, with or without an
            // affix.
            if (equip.Reanimates) {
                AddLabel("Prevents Death", _eventItem);
            }

            // Comes last in the body, so the class list ends the equipment section before
            // CreateMiscTooltip's rows.
            CreateUsableTooltip(equip);
        }

        private void CreateStatboosterTooltip(StatBoosterData statBooster)
        {
            // One row per boost. The sign comes from the value and the magnitude from Math.Abs: +5
            // ATT is green and −5 DEX is red. The duration text is fixed.
            foreach (var boost in statBooster.Boosts) {
                var isPositive = boost.Value > 0;
                var sign = isPositive ? '+' : '-';
                var value = Math.Abs(boost.Value);

                AddLabel(
                    $"<c#FFFFFF>Boosts<c/> {sign}{value} {Stats[boost.Key]} <c#FFFFFF>for<c/> <c#ffff77>8 Minutes<c/>",
                    isPositive ? _green : _red);
            }
        }

        private void CreateMysteryBoxTooltip(MysteryBoxData mysteryBox)
        {
            // Two fixed rows, then one grid cell per entry in Items, each with its drop chance.
            AddLabel("Open to receive one random item from below.");
            AddLabel("All items received are <c#A567E0>Soulbound.<c/>");
            // Cells fill row by row: with Row = 4, i = 5 is column 1, row 1. Row must be non-zero,
            // or the % and / throw.
            for (var i = 0; i < mysteryBox.Items.Length; i++) {
                var x = i % mysteryBox.Row;
                var y = i / mysteryBox.Row;
                var p = new ItemObject();

                // Each entry is wrapped in a new Item only to reach its data.
                var boxItem = new Item(mysteryBox.Items[i]);

                var boxItemData = boxItem.Data;
                // Entries with no data are skipped, but x and y were already taken from i, so that
                // cell stays empty.
                if (boxItemData == null)
                    continue;

                if (boxItemData is SkinData s)
                    p.SetSprite(TextureManager.GetCharacterSprite(s.File, s.Index), false);
                else
                    p.SetSprite(TextureManager.GetSprite(boxItemData.File, (int)boxItemData.Index), false);

                // Textile entries set only Mask1 here, while the main icon sets both masks.
                if (boxItemData is TextileData textile) {
                    p.Mask1 = textile.Textile;
                }

                p.ParentAnchor = new Vector2(0, 1);
                p.Origin = new Vector2(0, 1);
                // Grid icons are 43 high, outlined, and anchored like the other rows.
                p.ScaleAspectHeight(43);
                p.AlphaOutline = true;

                ProcessSize(p, false);
                // The grid starts below _lastElement: 3.75 of its scaled heights down when SubDesc
                // is non-empty, 2.5 otherwise. Each grid row then drops by one icon height.
                if (!string.IsNullOrEmpty(_data.SubDesc)) {
                    p.Position = new Vector3(
                        x * p.ScaledSize.X,
                        _lastElement.Position.Y -
                        _lastElement.ScaledSize.Y * 3.75f - y * p.ScaledSize.Y, 0);
                }
                else {
                    p.Position = new Vector3(
                        x * p.ScaledSize.X,
                        _lastElement.Position.Y -
                        _lastElement.ScaledSize.Y * 2.5f - y * p.ScaledSize.Y, 0);
                }
                _golCentered.AddChild(p);

                // Chances are fractions. Converting to decimal before multiplying by 100 and
                // formatting with "0.##" in invariant culture turns 0.125 into "12.5" and 0.05
                // into "5".
                var number = (decimal)mysteryBox.Chances[i] * 100;
                var numberDisplayed = number.ToString("0.##", CultureInfo.InvariantCulture);

                var percent = new LabelNode();
                percent.Font = GameFont.Jaunt;
                percent.Text = numberDisplayed + "%";
                // The percent label is right-aligned by origin (1,1) to the icon's right edge. Its
                // Y is 0.7 icon heights below the icon's Y.
                percent.Origin = new Vector2(1, 1);
                percent.ParentAnchor = p.ParentAnchor;
                percent.ScaleAspectHeight(11);
                _golCentered.AddChild(percent);

                percent.Position.X = p.Position.X + p.ScaledSize.X;
                percent.Position.Y = p.Position.Y - p.ScaledSize.Y * 0.7f;
            }
        }

        private void CreateBannerTooltip(BannerData data)
        {
            // The banner row is built from _data.StatIncrease and appears only when it has at
            // least one entry.
            if (_data.StatIncrease.Count > 0) {
                string boostString = "";
                // Keys are copied to an array so the index can tell when to add the joiner; ATT 5
                // and DEX 3 give "+5 ATT and +3 DEX".
                var keys = _data.StatIncrease.Keys.ToArray();
                for (var i = 0; i < keys.Length; i++) {
                    var stat = keys[i];
                    var boost = _data.StatIncrease[stat];

                    boostString += $"+{Math.Abs(boost)} {Stats[stat]}";

                    if ( i < keys.Length - 1) {
                        boostString += " <c#FFFFFF>and<c/> ";
                    }
                }

                // The whole list goes on one green row after the In Radius prefix.
                AddLabel($"<c#FFFFFF>In Radius:<c/> {boostString}", _green);
            }
        }

        private void CreateMiscTooltip(Item value, bool owns)
        {
            // Restore amount = base + (int)(base × efficacy). Efficacy is the player's potion
            // efficacy without this item's slot plus the item's own PotionEfficacy; RestoreHp 100
            // with efficacy 0.25 gives 125. Without a player the base value is shown.
            int restorehp = _data.RestoreHp;
            if (World.Shared?.Player != null) {
                var potionEfficacy = World.Shared.Player.CalculatePotionEfficacyWithout(_value.Data.SlotType);
                potionEfficacy += _value.PotionEfficacy;
                restorehp += (int)(_data.RestoreHp * potionEfficacy);
            }

            // The row, and therefore _restoreHp, exists only for a positive base RestoreHp, so
            // UpdateRestoreHp has nothing to refresh otherwise.
            if (_data.RestoreHp > 0) {
                var d = AddLabel($"Restores <c#14CC2C>+{restorehp} HP<c/>");
                _restoreHp = d;
            }

            // MP restore follows the same formula and rule as HP.
            var restoremp = _data.RestoreMp;

            if (World.Shared?.Player != null) {
                var potionEfficacy = World.Shared.Player.CalculatePotionEfficacyWithout(_value.Data.SlotType);
                potionEfficacy += _value.PotionEfficacy;
                restoremp += (int)(_data.RestoreMp * potionEfficacy);
            }

            if (_data.RestoreMp > 0) {
                var c = AddLabel($"Restores <c#14CC2C>+{restoremp} MP<c/>");
                _restoreMp = c;
            }

            // Only items that stack beyond one show their cap.
            if (_data.MaxStack > 1) {
                AddLabel($"Stacks up to <c#ffff77>{_data.MaxStack}<c/>");
            }

            // A per-character consume limit is shown only when it is positive.
            if (_data.ConsumeLimit > 0) {
                AddLabel($"Limit of <c#ffff77>{_data.ConsumeLimit}<c/> per Character");
            }

            // Pets list their StatIncrease entries under an On Use header, one signed, colored row
            // per stat.
            if (_data is PetData) {
                AddLabel(CreateSubTitle
                        ("On Use:"));

                //Create Increases
                foreach (var kvp in _data.StatIncrease) {
                    // Any value above 0 is green with '+'; anything else is red with '-' and its
                    // absolute value.
                    var isPositive = kvp.Value > 0;

                    AddLabel(
                        $"{(isPositive ? '+' : '-')}{Math.Abs(kvp.Value)} {Stats[kvp.Key]}",
                        isPositive ? _green : _red);
                }
            }

            //Skin on use
            if (_data is SkinData skin) {
                // Class name for the skin, chosen by CharacterType. A value not listed here adds
                // no class row.
                switch (skin.CharacterType) {
                    case 512: //Mage
                        AddLabel("Mage Skin", new Color(132, 67, 171));
                        break;
                    case 513: //Paladin
                        AddLabel("Paladin Skin", new Color(199, 37, 57));
                        break;
                    case 514: //Archer
                        AddLabel("Archer Skin", new Color(77, 133, 208));
                        break;
                    case 515://Assassin
                        AddLabel("Assassin Skin", new Color(115, 124, 129));
                        break;
                    case 516: //Wyrm Rider
                        AddLabel("Wyrm Rider Skin", new Color(120, 67, 67));
                        break;
                    case 517: //Juggernaut
                        AddLabel("Juggernaut Skin", new Color(132, 89, 58));
                        break;
                    case 518: //Apothecary
                        AddLabel("Apothecary Skin", new Color(76, 93, 155));
                        break;
                    case 520: //Bishop
                        AddLabel("Bishop Skin", new Color(242, 190, 33));
                        break;
                    case 521: //Gladiator
                        AddLabel("Gladiator Skin", new Color(175, 55, 39));
                        break;
                }
                // The skin effect row appears only for a non-empty Effect string.
                if (!string.IsNullOrEmpty(skin.Effect)) {
                    var effect = skin.Effect.ToString();
                    AddLabel($"<c#0x94eadf>Effect:<c/> {effect}");
                }
            }

            //Hat indicator
            if (_data.Hat && _data.Textures.Length > 0) {
                // A hat with animation textures is labeled Animated Hat, otherwise Hat. The effect
                // row below does not depend on which label was used.
                AddLabel("Animated Hat", new Color(222, 173, 73));
            }
            else if (_data.Hat) {
                AddLabel("Hat", new Color(222, 173, 73));
            }

            if (_data.Hat && !string.IsNullOrEmpty(_data.Effect)) {
                var effect = _data.Effect;
                AddLabel($"<c#0x94eadf>Effect:<c/> {effect}");
            }

            //Textile 
            if (_data is TextileData cloth) {
                // The Large flag picks between the primary and secondary cloth labels.
                if (cloth.Large) {
                    AddLabel("Primary Cloth", new Color(204, 0, 0));
                }
                else {
                    AddLabel("Secondary Cloth", new Color(0, 204, 0));
                }
            }

            //Consumable indicator
            if (_data.Consumable && owns) {
                // The use hint appears only when owns is true. Items that unlock pets, skins, hats
                // or textiles, or that remove one, also say whether they are used up, with
                // Generator picking the text.
                AddLabel("Double Click to Use");
                if (_data is PetData || _data is SkinData ||
                    _data.RemoveHat || _data.RemoveSkin || _data.RemoveLargeTextile ||
                    _data.RemoveSmallTextile || _data.Hat || _data is TextileData) {
                    //Other usable things
                    AddLabel(_data.Generator
                        ? "Unlimited Use (Save in Vault)"
                        : "Single Use");
                }
            }

            //Soulbound
            if (value.CharacterBound) {
                //Character bound
                AddLabel("Character-bound", _soulbound);
            }
            else if (value.Soulbound) {
                //Soulbound
                AddLabelWithSprite(TextureManager.GetParticle(Particle.Soulbound),
                    "Soulbound", _soulbound, 25, -5f);
            }

            //Claims Left
            if (value.ShowMaxEssenceClaims && _value.Data.Reward.MaxClaims > 0) {
                // TryGetValue leaves val at 0 for an essence never claimed, so the row then shows
                // the full count. MaxClaims 3 with 1 claimed gives "Claims Left: 2 of 3".
                Player.EssencesMaxClaims.TryGetValue(value.Data.Type, out byte val);
                AddLabel($"Claims Left: {_value.Data.Reward.MaxClaims - val} of {_value.Data.Reward.MaxClaims}");
            }
        }

        private void CreateUsableTooltip(EquipmentData slotType)
        {
            //Is the item usable by the players?
            if (slotType.SlotType == SlotType.Backpack ||
                slotType.SlotType == SlotType.Vault)
                return;

            // Backpack and Vault slots returned above with no class list. For an unusable item,
            // the same class mapping is shown in the unusable color under a red header. Every case
            // of the second switch returns, so that path never reaches the Used By rows.
            if (!_usable) {
                AddLabel(CreateSubTitle("<c#FF4C4C>Unequippable, Used By:<c/>"));
                // Weapon-type slots are matched here and ring or orbital slots in the next switch;
                // no slot appears in both.
                switch (slotType.SlotType) {
                    case SlotType.Caster:
                        //Mage and Bishop
                        AddLabelWithSprite(
                            TextureManager.GetCharacterSprite("Characters", 0), "Mage", _unusuable);
                        AddLabelWithSprite(
                            TextureManager.GetCharacterSprite("Characters", 8), "Bishop", _unusuable);
                        break;

                    case SlotType.MeleeCombat:
                        //Paladin and Juggernaut, Gladiator
                        AddLabelWithSprite(
                            TextureManager.GetCharacterSprite("Characters", 1), "Paladin", _unusuable);
                        AddLabelWithSprite(
                            TextureManager.GetCharacterSprite("Characters", 5), "Juggernaut", _unusuable);
                        AddLabelWithSprite(
                            TextureManager.GetCharacterSprite("Characters", 9), "Gladiator", _unusuable);
                        break;

                    case SlotType.RangedCombat:
                        //Archer and Apothecary
                        AddLabelWithSprite(
                            TextureManager.GetCharacterSprite("Characters", 2), "Archer", _unusuable);
                        AddLabelWithSprite(
                            TextureManager.GetCharacterSprite("Characters", 6), "Apothecary", _unusuable);
                        break;

                    case SlotType.Rogue:
                        //Assassin and Wyrm Rider
                        AddLabelWithSprite(
                            TextureManager.GetCharacterSprite("Characters", 3), "Assassin", _unusuable);
                        AddLabelWithSprite(
                            TextureManager.GetCharacterSprite("Characters", 4), "Wyrm Rider", _unusuable);
                        break;
                }

                // Orbital slots end the list without adding a ring class.
                switch (slotType.SlotType) {
                    case SlotType.ArmorOrbital: //Tome
                    case SlotType.BarrierOrbital://Shield
                    case SlotType.InspirationalOrbital://Seal
                    case SlotType.QuiverOrbital://Quiver
                    case SlotType.IceOrbital://Tincture
                    case SlotType.StarOrbital://Star
                        return;
                    case SlotType.Ring2://Mage Ring
                        AddLabelWithSprite(
                            TextureManager.GetCharacterSprite("Characters", 0), "Mage", _unusuable);
                        return;
                    case SlotType.Ring3://Paladin Ring
                        AddLabelWithSprite(
                            TextureManager.GetCharacterSprite("Characters", 1), "Paladin", _unusuable);
                        return;
                    case SlotType.Ring7://Jug Ring
                        AddLabelWithSprite(
                            TextureManager.GetCharacterSprite("Characters", 5), "Juggernaut", _unusuable);
                        return;
                    case SlotType.Ring4://Archer Ring
                        AddLabelWithSprite(
                            TextureManager.GetCharacterSprite("Characters", 2), "Archer", _unusuable);
                        return;
                    case SlotType.Ring8://Apoth Ring
                        AddLabelWithSprite(
                            TextureManager.GetCharacterSprite("Characters", 6), "Apothecary", _unusuable);
                        return;
                    case SlotType.Ring5://Assassin Ring
                        AddLabelWithSprite(
                            TextureManager.GetCharacterSprite("Characters", 3), "Assassin", _unusuable);
                        return;
                    case SlotType.Ring6://Wyrm Rider Ring
                        AddLabelWithSprite(
                            TextureManager.GetCharacterSprite("Characters", 4), "Wyrm Rider", _unusuable);
                        return;
                    case SlotType.Ring9://Bish Ring
                        AddLabelWithSprite(
                            TextureManager.GetCharacterSprite("Characters", 8), "Bishop", _unusuable);
                        return;
                    case SlotType.Ring10://Gladiator Ring
                        AddLabelWithSprite(
                            TextureManager.GetCharacterSprite("Characters", 9), "Gladiator", _unusuable);
                        return;
                    case SlotType.RingCaster://Mage + Bish Ring
                        AddLabelWithSprite(
                            TextureManager.GetCharacterSprite("Characters", 0), "Mage", _unusuable);
                        AddLabelWithSprite(
                            TextureManager.GetCharacterSprite("Characters", 8), "Bishop", _unusuable);
                        return;
                    case SlotType.RingWarrior://Paladin + Jug + Gladiator Ring
                        AddLabelWithSprite(
                            TextureManager.GetCharacterSprite("Characters", 1), "Paladin", _unusuable);
                        AddLabelWithSprite(
                            TextureManager.GetCharacterSprite("Characters", 5), "Juggernaut", _unusuable);
                        AddLabelWithSprite(
                            TextureManager.GetCharacterSprite("Characters", 9), "Gladiator", _unusuable);
                        return;
                    case SlotType.RingRanger://Archer + Apoth Ring
                        AddLabelWithSprite(
                            TextureManager.GetCharacterSprite("Characters", 2), "Archer", _unusuable);
                        AddLabelWithSprite(
                            TextureManager.GetCharacterSprite("Characters", 6), "Apothecary", _unusuable);
                        AddLabelWithSprite(
                            TextureManager.GetCharacterSprite("Characters", 3), "Assassin", _unusuable);
                        AddLabelWithSprite(
                            TextureManager.GetCharacterSprite("Characters", 4), "Wyrm Rider", _unusuable);
                        return;
                    default:
                        return;
                }
            }

            // Usable path: the same mapping with no tint. Spirit appears only in this branch.
            AddLabel(CreateSubTitle("Used By:"));
            // First switch covers weapon-type slots; a ring slot matches nothing here and is
            // handled by the switch after it.
            switch (slotType.SlotType) {
                case SlotType.Caster: //Mage and Bishop
                    AddLabelWithSprite(
                        TextureManager.GetCharacterSprite("Characters", 0), "Mage");
                    AddLabelWithSprite(
                        TextureManager.GetCharacterSprite("Characters", 8), "Bishop");
                    break;

                case SlotType.MeleeCombat: //Paladin and Juggernaut, Gladiator
                    AddLabelWithSprite(
                        TextureManager.GetCharacterSprite("Characters", 1), "Paladin");
                    AddLabelWithSprite(
                        TextureManager.GetCharacterSprite("Characters", 5), "Juggernaut");
                    AddLabelWithSprite(
                        TextureManager.GetCharacterSprite("Characters", 9), "Gladiator");
                    break;

                case SlotType.RangedCombat: //Archer and Apothecary
                    AddLabelWithSprite(
                        TextureManager.GetCharacterSprite("Characters", 2), "Archer");
                    AddLabelWithSprite(
                        TextureManager.GetCharacterSprite("Characters", 6), "Apothecary");
                    break;

                case SlotType.Rogue: //Assassin and Wyrm Rider
                    AddLabelWithSprite(
                        TextureManager.GetCharacterSprite("Characters", 3), "Assassin");
                    AddLabelWithSprite(
                        TextureManager.GetCharacterSprite("Characters", 4), "Wyrm Rider");
                    break;

                case SlotType.Spirit:
                    AddLabelWithSprite(
                        TextureManager.GetCharacterSprite("Characters", 7), "Spirit");
                    break;
            }

            // Ring slots are matched separately, so a weapon-type slot adds nothing here.
            switch (slotType.SlotType) {
                case SlotType.Ring2://Mage
                    AddLabelWithSprite(
                        TextureManager.GetCharacterSprite("Characters", 0), "Mage");
                    break;

                case SlotType.Ring3://Paladin
                    AddLabelWithSprite(
                        TextureManager.GetCharacterSprite("Characters", 1), "Paladin");
                    break;

                case SlotType.Ring7://Jug
                    AddLabelWithSprite(
                        TextureManager.GetCharacterSprite("Characters", 5), "Juggernaut");
                    break;

                case SlotType.Ring4://Archer
                    AddLabelWithSprite(
                        TextureManager.GetCharacterSprite("Characters", 2), "Archer");
                    break;

                case SlotType.Ring8://Apoth
                    AddLabelWithSprite(
                        TextureManager.GetCharacterSprite("Characters", 6), "Apothecary");
                    break;

                case SlotType.Ring5://Assassin
                    AddLabelWithSprite(
                        TextureManager.GetCharacterSprite("Characters", 3), "Assassin");
                    break;

                case SlotType.Ring6://Wyrm Rider
                    AddLabelWithSprite(
                        TextureManager.GetCharacterSprite("Characters", 4), "Wyrm Rider");
                    break;

                case SlotType.Ring9://Bish
                    AddLabelWithSprite(
                        TextureManager.GetCharacterSprite("Characters", 8), "Bishop");
                    break;

                case SlotType.Ring10://Gladiator
                    AddLabelWithSprite(
                        TextureManager.GetCharacterSprite("Characters", 9), "Gladiator");
                    break;

                case SlotType.RingCaster:
                    AddLabelWithSprite(
                        TextureManager.GetCharacterSprite("Characters", 0), "Mage");
                    AddLabelWithSprite(
                        TextureManager.GetCharacterSprite("Characters", 8), "Bishop");
                    break;

                case SlotType.RingWarrior:
                    AddLabelWithSprite(
                        TextureManager.GetCharacterSprite("Characters", 1), "Paladin");
                    AddLabelWithSprite(
                        TextureManager.GetCharacterSprite("Characters", 5), "Juggernaut");
                    break;

                case SlotType.RingRanger:
                    AddLabelWithSprite(
                        TextureManager.GetCharacterSprite("Characters", 2), "Archer");
                    AddLabelWithSprite(
                        TextureManager.GetCharacterSprite("Characters", 6), "Apothecary");
                    AddLabelWithSprite(
                        TextureManager.GetCharacterSprite("Characters", 3), "Assassin");
                    AddLabelWithSprite(
                        TextureManager.GetCharacterSprite("Characters", 4), "Wyrm Rider");
                    break;
            }
        }

        private void CreateTierTooltip(EquipmentData equip)
        {
            // Consumables get no loot-bag marker and no tier text.
            if (!_data.Consumable) {
                // The marker sprite comes from the loot bag for the item's BagType. It is anchored
                // to the (1,1) corner, the opposite side from the left-anchored rows.
                var lootBagData = GameData.Shared.LootBags[_data.BagType];
                var p = new ItemObject();
                p.SetSprite(TextureManager.GetSprite(lootBagData.File, (int)lootBagData.Index), false);

                p.AlphaOutline = true;
                p.ParentAnchor = new Vector2(1, 1);
                p.Origin = new Vector2(1, 1);
                p.ScaleAspectHeight(28);
                // This first position is replaced below; only its X, −0.7 × icon width, is kept.
                p.Position = new Vector3(-p.ScaledSize.X * 0.7f, p.ScaledSize.Y * 0.7f, 0);
                _gol.AddChild(p);

                // Row Y follows the AddLabel rule: 4.5 below the previous element, plus the
                // one-time 15 gap if no row has used it yet.
                var y2 = _lastElement.Position.Y - _lastElement.ScaledSize.Y - 4.5f;

                if (_firstLabel) {
                    y2 -= 15;
                    _firstLabel = false;
                }

                p.Position = new Vector3(
                    p.Position.X,
                    y2, 0);

                if (!_data.Consumable) {
                    
                    var admin = equip.Admin;
                    var shiny = equip.Tier == 0;
                    var unique = equip.Tier == -1;
                    var relic = equip.Tier == -2;
                    var adminOffset = 31;

                    var uniqueOffset = 36;
                    var shinyOffset = 30;
                    var relicOffset = 33;
                    var text = "";
                    float offsetX = 0;
                    // Exactly one branch sets the text: Admin first, then a positive tier as T
                    // plus the number, 0 as S, −1 as Unique and −2 as Relic. Any other value
                    // leaves the text empty and offsetX at 0.
                    if (admin) {
                        offsetX = adminOffset;
                        text += "<r>Admin<r/>";
                        // Admin items replace the bag marker with another item's sprite.
                        var adminData = GameData.Shared.Items[1028];
                        p.SetSprite(
                            TextureManager.GetSprite(adminData.File, (int)adminData.Index), false);
                    }
                    else if (equip.Tier > 0) {
                        offsetX = 30;
                        text = text + "T" + equip.Tier;
                    }
                    else if (shiny) {
                        offsetX = shinyOffset;
                        text += "S";
                    }
                    else if (unique) {
                        offsetX = uniqueOffset;
                        text += "<c#1e90ff>Unique<c/>";
                    }
                    else if (relic) {
                        offsetX = relicOffset;
                        text += "<c#9A3FD5>Relic<c/>";
                        // Relic items switch the marker to a different loot-bag entry.
                        lootBagData = GameData.Shared.LootBags[7];
                        p.SetSprite(
                            TextureManager.GetSprite(lootBagData.File, (int)lootBagData.Index), false);
                    }

                    var label = new LabelNode();
                    label.Font = GameFont.Jaunt;
                    label.ScaleTo(ContentScale);
                    label.ParentAnchor = new Vector2(1, 1);
                    label.Origin = new Vector2(1, 1);
                    label.Text = text;
                    // The text sits offsetX to the left of the marker, with its Y lowered by 3 ×
                    // the marker's X scale; its origin right-aligns it.
                    label.Position = p.Position - new Vector3(offsetX, p.Scale.X * 3, 0);

                    var v = _window.Size; //Saves the initial size before adding elements

                    ProcessSize(p, false);
                    _gol.AddChild(label);
                    ProcessSize(label, false);

                    v = _window.Size;

                    // Unique and relic recolor the window only while usable, so an unusable item
                    // keeps its red frame.
                    if (unique && _usable) {
                        SetWindowColor(new Color(30, 144, 255));
                    }

                    if (relic && _usable) {
                        SetWindowColor(new Color(154, 63, 213));
                    }
                }
            }
        }

        private void CreateProjectilesTooltip(EquipmentData equip)
        {
            // Only the first projectile's stats are shown, even when the equipment lists more.
            var p = equip.Projectiles[0];
            var min = p.MinDamage;
            var max = p.MaxDamage;

            bool hadAffix = _item.AffixType > 0;
            var affixColor = "ffffff";
            // The affix Damage multiplier scales both bounds and truncates them to short, so 40–60
            // with 1.25 becomes 50–75.
            if (hadAffix) {
                min = (short)(p.MinDamage * _item.Affix.Damage);
                max = (short)(p.MaxDamage * _item.Affix.Damage);
                affixColor = AffixColors[_item.Affix.Tier];
            }

            // Equal bounds print once, as "50"; otherwise they print as "50 - 75".
            var damage = min == max ? min.ToString() : min + " - " + max;
            var damageString = $"<c#ffffff>{damage}<c/>";

            // The percent suffix comes from Damage − 1, so 1.25 appends "(+25%)" in the tier
            // color.
            if (hadAffix && !JalbeVia.Tools.Utils.Equals(1, _item.Affix.Damage)) {
                var num = _item.Affix.Damage - 1;
                var sign = num > 0 ? "+" : "-";
                damageString += $" <c#{affixColor}>({sign}{Math.Abs(num) * 100:n0}%)<c/>";
            }

            // Bomb projectiles show a heal or damage value plus a radius. The damage case uses
            // AddLabelNoNewline, which keeps the previous row's Y instead of starting a new row.
            if (p is ProjBombDesc proBoom) {
                if (proBoom.Heals) {
                    AddLabel(CreateSubTitle("Heals:") + $" <c#14CC2C>{damageString}<c/>");
                }
                else {
                    AddLabelNoNewline(CreateSubTitle("Damage:") + $" {damageString}");
                }

                AddLabel(
                    $"{CreateSubTitle("Radius:")} {proBoom.Radius}");
            }
            else {
                // Subtitle row first, then the value label placed after it on the same line at
                // text size 23.
                AddLabel(CreateSubTitle("Damage:") ?? "");
                AddLabelInFrontSameLine(damageString, 23);

                // Saves the value label's position now, because the label is moved right once the
                // sprite is placed.
                var opv = _lastElement.Position;

                // The projectile Id must map to a ProjectileData in ObjectsId, or the cast throws.
                var data = (ProjectileData)GameData.Shared.ObjectsId[p.Id];

                //Projectile sprite
                _projSprite = new ItemObject();
                _projSprite.SetSprite(
                    TextureManager.GetSprite(data.File, (int)data.Index), false);

                _projSprite.AlphaOutline = true;
                _projSprite.ParentAnchor = new Vector2(0, 1);
                _projSprite.Origin = new Vector2(0, 1);
                _projSprite.ScaleAspectHeight(23);
                // The sprite is offset from the value label by 1.5 × its own X scale horizontally
                // and by the label's Y scale vertically.
                _projSprite.Position = _lastElement.Position + new Vector3(
                    _projSprite.ExactScale.X * 1.5f, _lastElement.ExactScale.Y, 0);
                _gol.AddChild(_projSprite);

                //Projectile Animated
                if (data.Textures.Length > 0) {
                    // Same shiny rule as the main icon: texture slot 1 for shiny, slot 0
                    // otherwise. Frames reach _projSprite through SetProjSprite.
                    var textureId = (byte)(_item.Shiny ? 1 : 0);
                    _projectileAnimation = new Animation(data.File, data.Textures[textureId], _data);
                    _projectileAnimation.SetState(AnimationState.Attack, false);
                    _projectileAnimation.FrameIncremented = SetProjSprite;
                    _projSprite.SetSprite(_projectileAnimation.Current, false);
                }

                // Pushes the value label right by the sprite width plus 6 × its X scale, so the
                // sprite sits between subtitle and value, then measures the label again.
                _lastElement.Position = opv + new Vector3(_projSprite.ScaledSize.X + _lastElement.ExactScale.X * 6, 0, 0);
                ProcessSize(_lastElement, false);

                if (p.IgnoreEntity) {
                    AddLabel("<c#A9D7F2>Pierces Entities<c/>");
                }

                if (p.IgnoreTerrain) {
                    AddLabel("<c#A9D7F2>Ignores Terrain<c/>");
                }

                if (p.IgnoreArmor) {
                    AddLabel("<c#A9D7F2>Ignores Armor<c/>");
                }

                // Range = floor(Lifetime × Speed × 10) / 10, halved for boomerangs. Lifetime 0.5
                // and Speed 13 give 6.5, or 3.25 for a boomerang.
                var mult = p.Boomerang ? 0.5f : 1;
                AddLabel(
                    $"{CreateSubTitle("Range:")} {mult * Math.Floor(p.Lifetime * p.Speed * 10) / 10}");
            }

            //Shots
            if (equip.NumProj > 1) {
                // The shots row appears only for more than one projectile.
                AddLabel(CreateSubTitle("Shots: ") + equip.NumProj);
            }

            //Fire-Rate (ROFi)
            var ofiDouble = equip.RateOfFire;
            // Fire rate is a multiplier shown as a truncated percent, so 1.1 becomes "110%".
            var ofiPercentInteger = (int)(equip.RateOfFire * 100);
            var ofiPercentFinalString = ofiPercentInteger + "%";

            // With an affix multiplier other than 1, the product is rounded instead of truncated,
            // and the change is appended with two decimals. Base 1.0 with affix 1.1 shows "110%
            // (+10.00%)".
            if (hadAffix && !JalbeVia.Tools.Utils.Equals(1, _item.Affix.RateOfFire)) {
                ofiDouble = ofiDouble * _item.Affix.RateOfFire;

                ofiPercentInteger = (int)Math.Round(ofiDouble * 100);
                ofiPercentFinalString = ofiPercentInteger + "%";

                var num = (float)ofiDouble - (float)equip.RateOfFire;
                var sign = num > 0 ? "+" : "-";
                ofiPercentFinalString += $" <c#{affixColor}>({sign}{Math.Abs(num) * 100:n2}%)<c/>";
            }

            // The row is hidden when the final rate equals 1, whether that comes from the base or
            // from the affix.
            if (!JalbeVia.Tools.Utils.Equals(1, ofiDouble)) {
                AddLabel(CreateSubTitle("Fire Rate: ") + ofiPercentFinalString);
            }

            // Status-duration and effect-radius bonuses, both 0 without a player. Effect times and
            // areas below become base × (1 + bonus).
            float stsD = 0;
            float ardS = 0;

            if (World.Shared.Player != null) {
                stsD = World.Shared.Player.CalculateStatusDurationWithout(_value.Data.SlotType);
                stsD += _value.StatusDuration;

                ardS = World.Shared.Player.CalculateEffectRadiusWithout(_value.Data.SlotType);
                ardS += _value.EffectRadius;
            }

            //Effects on hit
            if (p.Effects.Length > 0) {
                // The header and all effect rows appear only when the projectile has on-hit
                // effects. The tether rows sit inside this block too.
                AddLabel(CreateSubTitle("On Hit:"));

                // The tether rows show the duration and a fixed heal text.
                if (p.TetherDuration > 0) {
                    AddLabel(
                        CreateSubTitle($"<c#FFFFFF>Tether Duration:<c/> <c#b3b3b3>{p.TetherDuration}s<c/>"));
                    AddLabel(
                        CreateSubTitle($"<c#FFFFFF>Heal Amount:<c/> <c#b3b3b3>3.33% damage dealt<c/>"));
                }

                // Time 3 with a 0.1 duration bonus shows as 3.30s.
                foreach (var effect in p.Effects) {
                    var tmS = effect.Time;

                    var ardO = effect.Area;

                    if (World.Shared?.Player != null) {
                        tmS = tmS + effect.Time * stsD;
                        ardO = ardO + effect.Area * ardS;
                    }

                    // An area of 0 leaves out the Area prefix, and an Amount of 0 leaves out the
                    // "by" part.
                    var i = $"{(ardO > 0 ? $"Area ({ardO:n2}) " : "")}{effect.Effect}{(effect.Amount > 0 ? $" by {effect.Amount}" : "")} ({tmS:n2}s)";
                    // Status icon with its level numeral and the text, in the event-item color.
                    AddStatusEffect(TextureManager.GetStatusEffect(effect.Effect), effect.Effect, effect.Level, i, _eventItem);
                }
            }
        }

        private void CreateAbilityTooltip(EquipmentData equip)
        {
            // v is the ability-cost fraction. It is 1 with no player; otherwise it is the player's
            // cost bonus without this slot plus the item's own AbilityCost.
            var v = 1f;

            if (World.Shared?.Player != null) {
                v = World.Shared.Player.CalculateAbilityCostWithout(_value.Data.SlotType);
                v += _value.AbilityCost;
            }

            var manaCost = equip.ManaCost;

            if (World.Shared?.Player != null) {
                // Displayed mana = ManaCost − ManaCost × v, truncated to short; 100 with v = 0.15
                // gives 85. Without a player the base cost is shown.
                manaCost = (short)(manaCost - (manaCost * v));
            }

            //Mana cost
            if (equip.ManaCost > 0) {
                // The row exists only for a positive base cost, and its label is kept for
                // UpdateAbilityCostText.
                var d = $"{CreateSubTitle("Mana Cost:")} <c#965285>{manaCost}<c/>";
                var manaCot = AddLabel(d);
                _manaCost = manaCot;
            }

            //Cooldown
            if (equip.Cooldown > 0) {
                // Cooldown is reduced the same way by the ability-speed bonus: 5 with a bonus of
                // 0.2 gives 4, printed as 4.00s with n2. The label is kept for UpdateCooldownText.
                var cd = equip.Cooldown;
                if (World.Shared?.Player != null) {
                    var v2 = World.Shared.Player.CalculateAbilitySpeedWithout(_value.Data.SlotType);
                    v2 += _value.AbilitySpeed;

                    cd = cd - (cd * v2);
                }

                var t = CreateSubTitle("Cooldown: ") + string.Format("{0:n2}", cd) + "s";
                var cooldowny = AddLabel(t);
                _cooldown = cooldowny;
            }

            //Health cost
            var healthCost = equip.HealthCost;
            // Health cost is reduced with the same v. The row appears only while the result stays
            // positive.
            healthCost = (short)(healthCost - (healthCost * v));
            if (healthCost > 0) {
                var h = $"{CreateSubTitle("Health Cost:")} <c#B2334D>" +
                    $"{healthCost} current<c/>";

                // When an affix exists and the cost changed, v is appended as a percent with
                // format "###", so 0.1 shows as "(+10%)".
                if (_item.Affix is { } && healthCost != equip.HealthCost) {
                    var affix = AffixColors[_item.Affix.Tier];
                    var h2 = v;
                    var sign = h2 > 0 ? "+" : "-";
                    h += $" <c#{affix}>({sign}{Math.Abs(h2) * 100:###}%)<c/>";
                }

                var hCost = AddLabel(h);
                _healthCost = hCost;
            }

            //Health cost percent
            var healthCostPercent = equip.HealthCostPercent;
            // The percent cost is a fraction, shown ×100 with "###"; 0.05 shows as "5%". The affix
            // suffix follows the same rule as the flat health cost.
            healthCostPercent = (float)(healthCostPercent - (healthCostPercent * v));
            if (healthCostPercent > 0) {
                var hp = $"{CreateSubTitle("Health Cost Percent:")} <c#B2334D>" +
                    $"{healthCostPercent * 100:###}%<c/>";

                if (_item.Affix is { } && !JalbeVia.Tools.Utils.Equals(healthCostPercent, equip.HealthCostPercent)) {
                    var affix = AffixColors[_item.Affix.Tier];
                    var h2 = v;
                    var sign = h2 > 0 ? "+" : "-";
                    hp += $" <c#{affix}>({sign}{Math.Abs(h2) * 100:###}%)<c/>";
                }

                var hpCost = AddLabel(hp);
                _healthCostPercent = hpCost;
            }

            // Same duration and radius bonuses as for projectiles, recomputed for the use effects.
            float stsDu = 0;
            float ardSi = 0;
            if (World.Shared.Player != null) {
                stsDu = World.Shared.Player.CalculateStatusDurationWithout(_value.Data.SlotType);
                stsDu += _value.StatusDuration;

                ardSi = World.Shared.Player.CalculateEffectRadiusWithout(_value.Data.SlotType);
                ardSi += _value.EffectRadius;
            }

            // hasOne makes Effects and Lingers share a single On Use header.
            var hasOne = false;

            //Effects on use
            if (equip.Effects.Length > 0) {
                // The header is added once, before the first use effect.
                hasOne = true;
                AddLabel(CreateSubTitle("On Use:") ?? "");

                foreach (var effect in equip.Effects) {
                    var tm = effect.Time;

                    var ard = effect.Area;

                    if (World.Shared?.Player != null) {
                        tm = tm + effect.Time * stsDu;
                        ard = ard + effect.Area * ardSi;
                    }

                    // Effect rows use the same base × (1 + bonus) scaling. The radius and amount
                    // parts are left out when they are 0.
                    var i = $"{effect.Effect} ({tm:n2}s){(ard > 0 ? $" in Radius ({ard:n2})" : "")}{(effect.Amount > 0 ? $" by {effect.Amount}" : "")} ";
                    AddStatusEffect(
                        TextureManager.GetStatusEffect(effect.Effect), effect.Effect, effect.Level, i, _green);
                }
            }

            // Lingers reuse the On Use header if Effects already added it; otherwise they add it
            // here.
            if (equip.Lingers.Length > 0) {
                if (!hasOne) {
                    hasOne = true;
                    AddLabel(CreateSubTitle("On Use:") ?? "");
                }

                foreach (var effect in equip.Lingers) {
                    var tmL = effect.LingerTime;
                    var ardL = effect.Area;

                    if (World.Shared?.Player != null) {
                        tmL = tmL + effect.LingerTime * stsDu;
                        ardL = ardL + effect.Area * ardSi;
                    }

                    var i = "";
                    if (effect.Damage > 0) {
                        // Linger damage is per tick, and (int)(1 / Time) gives ticks per second.
                        // Damage 50 every 0.25 turns into 4 × 50 = 200 DPS.
                        var tick = (int)(1d / effect.Time);
                        var number = effect.Damage * tick;
                        var damage = number.ToString();


                        // An affix scales the DPS by its Damage multiplier and truncates: 200 ×
                        // 1.2 = 240, shown with "(+20%)".
                        if (_item.Affix is { } ) {
                            number = (int)(number * _item.Affix.Damage);
                            damage = number.ToString();

                            if (!JalbeVia.Tools.Utils.Equals(1, _item.Affix.Damage)) {
                                var affix = AffixColors[_item.Affix.Tier];
                                var num = _item.Affix.Damage - 1;
                                var sign = num > 0 ? "+" : "-";
                                damage += $" <c#{affix}>({sign}{Math.Abs(num) * 100:n0}%)<c/>";
                            }
                        }
                        // Damaging lingers show with a fixed particle icon and white text.
                        i = $"{damage} DPS ({tmL:n2}s) in Radius ({ardL:n2})";
                        AddLingerDamage(
                            TextureManager.GetParticle(Particle.Enraged), i, Color.White);
                    }
                    else {
                        // Non-damaging lingers show as a status-effect row with the scaled radius
                        // and time.
                        i = $"{effect.Effect} in Radius ({ardL:n2}) for ({tmL:n2}s)";
                        AddStatusEffect(
                            TextureManager.GetStatusEffect(effect.Effect), effect.Effect, effect.Level, i, _green);
                    }
                }
            }
        }

        private void CreateItemStatIncreases(EquipmentData equip)
        {
            // hasIncrease makes sure the header is added at most once.
            var hasIncrease = false;
            //All 8 Primary Stats
            for (var j = 0; j < 8; j++) {
                // Stat order comes from PlayerStatUIOrder. A stat missing from StatIncrease leaves
                // incr at 0.
                var k = PlayerStatUIOrder.GetPlayerStat(j);
                _data.StatIncrease.TryGetValue(k, out var incr);

                int aff = 0;
                string affixColor = string.Empty;
                // With an affix, its flat bonus for the stat is added to incr and also kept in aff
                // for the suffix. Base ATT 10 with affix Attack 5 prints "+15 ATT (+5)".
                if (_item.AffixType > 0) {
                    var affix = _item.Affix;
                    affixColor = AffixColors[affix.Tier];
                    switch (k) {
                        case PlayerStat.Health:
                            incr += (short)affix.Health;
                            aff = affix.Health;
                            break;
                        case PlayerStat.Mana:
                            incr += (short)affix.Mana;
                            aff = affix.Mana;
                            break;
                        case PlayerStat.Speed:
                            incr += (short)affix.Speed;
                            aff = affix.Speed;
                            break;
                        case PlayerStat.Dexterity:
                            incr += (short)affix.Dexterity;
                            aff = affix.Dexterity;
                            break;
                        case PlayerStat.Armor:
                            incr += (short)affix.Armor;
                            aff = affix.Armor;
                            break;
                        case PlayerStat.Attack:
                            incr += (short)affix.Attack;
                            aff = affix.Attack;
                            break;
                        case PlayerStat.Vitality:
                            incr += (short)affix.Vitality;
                            aff = affix.Vitality;
                            break;
                        case PlayerStat.Wisdom:
                            incr += (short)affix.Wisdom;
                            aff = affix.Wisdom;
                            break;
                    }
                }

                // Stats whose total is 0 are skipped, even if an affix contributed to them.
                if (incr != 0) {
                    if (!hasIncrease) {//If it dont have one, start the subtitle
                        hasIncrease = true;
                        // Consumables other than pets say On Use; everything else says On Equip.
                        var s = _data.Consumable && !(_data is PetData)
                            ? "On Use:"
                            : "On Equip:";
                        AddLabel(CreateSubTitle(s));
                    }

                    var isPositive = incr > 0;

                    //If there is a Increment in the Affix
                    if (aff != 0) {
                        var isPositiveAffix = aff > 0;
                        var affValue = $"{(isPositiveAffix ? '+' : '-')}{Math.Abs(aff)}";
                        AddLabel(
                            $"{(isPositive ? '+' : '-')}{Math.Abs(incr)} {Stats[k]} <c#{affixColor}>({affValue})<c/>",
                            isPositive ? _green : _red);
                    }
                    else {
                        //Normal Stat
                        AddLabel(
                            $"{(isPositive ? '+' : '-')}{Math.Abs(incr)} {Stats[k]}",
                            isPositive ? _green : _red);
                    }
                }
            }
        }

        private void CreateEquipmentSpecialLabels(EquipmentData equip)
        {
            // Divine and event-reward rows appear before any projectile or ability rows.
            if (equip.DivineObject) {
                AddLabel("Divine Object", _divineObject);
            }

            if (equip.EventReward) {
                AddLabel("Event Reward", _eventReward);
            }
        }

        private void SetDescriptionSize()
        {
            // Re-applies the wrap width and text so the description fits the window's final width.
            _itemDescription.ScaledParagraphWidth = _window.Size.X - _itemDescription.Position.X - 22;
            _itemDescription.Text = _data.Description;

            // _gol is sized to the window after every row has been added.
            _gol.Size = _window.Size;
        }
        //End of Body Creation of Tooltips

        //AddMethods
        private string CreateSubTitle(string text)
        {
            // Wraps text in a gray color tag. Callers either put it in front of a value or pass it
            // alone as a header row.
            return "<c#b3b3b3>" + text + "<c/>";
        }

        private void AddStatusEffect(Sprite s, StatusEffect effect, byte level, string text, Color? color = null,
            float spriteSize = 22, float offset = 0)
        {
            // X is Size.Y × (5 + offset), which matches AddLabel's left edge when offset is 0.
            var x = Size.Y * (5 + offset);
            // The row goes 4.5 below the previous element. Unlike AddLabel, it never uses up the
            // _firstLabel gap.
            var y = _lastElement.Position.Y - _lastElement.ScaledSize.Y - 4.5f;
            var p = new ItemObject();
            p.SetSprite(s, false);

            p.AlphaOutline = true;
            p.ParentAnchor = new Vector2(0, 1);
            p.Origin = new Vector2(0, 1);
            p.ScaleAspectHeight(spriteSize);
            // The icon is shifted by 3 × its Y scale so it lines up with the text beside it.
            p.Position = new Vector3(x, y + p.ExactScale.Y * 3, 0);
            _gol.AddChild(p);
            ProcessSize(p, false);

            //Lvl Indicator
            if (!StatusEffects.No_Roman_Numerals_Effects.Contains(effect)) {
                // The level numeral is a child of the icon at its (0.8, 0.2) anchor. It is skipped
                // for effects listed in No_Roman_Numerals_Effects.
                var indicator = JalbeVia.Tools.Utils.GetRomanNumeral(level);
                var lvl = new LabelNode();
                lvl.ForceGameObjectDraw = true;
                lvl.Font = GameFont.Jaunt32;
                lvl.Text = indicator;
                lvl.ScaleTo(14);
                lvl.ParentAnchor = new Vector2(0.8f, 0.2f);
                lvl.Color = Color.White;
                p.AddChild(lvl);
            }

            var label = new LabelNode();
            label.Font = GameFont.Jaunt;
            label.Bold = true;
            label.ScaleTo(ContentScale);
            label.ParentAnchor = new Vector2(0, 1);
            label.Origin = new Vector2(0, 1);
            label.Color = color ?? _textColor;
            label.Text = text;
            // Text starts 5 + offset to the right of the icon. A Y of (12 − iconHeight) / 2
            // centers it, so a 22-high icon gives −5.
            label.Position = p.Position + new Vector3(p.ScaledSize.X + 5 + offset,
                (-p.ScaledSize.Y + 12) * .5f, 0);
            _gol.AddChild(label);

            ProcessSize(label, false);
        }

        private void AddLingerDamage(Sprite s, string text, Color? color = null,
            float spriteSize = 22, float offset = 0)
        {
            // Same icon-and-text layout as AddStatusEffect, but without a level numeral.
            var x = Size.Y * (5 + offset);
            var y = _lastElement.Position.Y - _lastElement.ScaledSize.Y - 4.5f;
            var p = new ItemObject();
            p.SetSprite(s, false);

            p.AlphaOutline = true;
            p.ParentAnchor = new Vector2(0, 1);
            p.Origin = new Vector2(0, 1);
            p.ScaleAspectHeight(spriteSize);
            p.Position = new Vector3(x, y + p.ExactScale.Y * 3, 0);
            _gol.AddChild(p);
            ProcessSize(p, false);

            var label = new LabelNode();
            label.Font = GameFont.Jaunt;
            label.Bold = true;
            label.ScaleTo(ContentScale);
            label.ParentAnchor = new Vector2(0, 1);
            label.Origin = new Vector2(0, 1);
            label.Color = color ?? _textColor;
            label.Text = text;
            label.Position = p.Position + new Vector3(p.ScaledSize.X + 5 + offset,
                (-p.ScaledSize.Y + 12) * .5f, 0);
            _gol.AddChild(label);

            ProcessSize(label, false);
        }

        private void AddLabelWithSprite(Sprite s, string text, Color? color = null,
            float spriteSize = 22, float offset = 0)
        {
            // Same icon-and-text layout as AddLingerDamage; used for the class rows and the
            // soulbound row.
            var x = Size.Y * (5 + offset);
            var y = _lastElement.Position.Y - _lastElement.ScaledSize.Y - 4.5f;
            var p = new ItemObject();
            p.SetSprite(s, false);

            p.AlphaOutline = true;
            p.ParentAnchor = new Vector2(0, 1);
            p.Origin = new Vector2(0, 1);
            p.ScaleAspectHeight(spriteSize);
            p.Position = new Vector3(x, y + p.ExactScale.Y * 3, 0);
            _gol.AddChild(p);
            ProcessSize(p, false);

            var label = new LabelNode();
            label.Font = GameFont.Jaunt;
            label.Bold = true;
            label.ScaleTo(ContentScale);
            label.ParentAnchor = new Vector2(0, 1);
            label.Origin = new Vector2(0, 1);
            label.Color = color ?? _textColor;
            label.Text = text;
            label.Position = p.Position + new Vector3(p.ScaledSize.X + 5 + offset,
                (-p.ScaledSize.Y + 12) * .5f, 0);
            _gol.AddChild(label);


            ProcessSize(label, false);
        }

        private LabelNode AddLabel(string text, Color? color = null)
        {
            var label = new LabelNode();
            label.Font = GameFont.Jaunt;
            label.Bold = true;
            label.ScaleTo(ContentScale);
            label.ParentAnchor = new Vector2(0, 1);
            label.Origin = new Vector2(0, 1);
            label.Color = color ?? _textColor;
            label.Text = text;

            // Every ordinary row starts at Size.Y × 5, 4.5 below the bottom of the previous
            // element.
            var x = Size.Y * 5;
            var y = _lastElement.Position.Y - _lastElement.ScaledSize.Y - 4.5f;

            // Only the very first row placed this way gets the extra 15 gap.
            if (_firstLabel) {
                y -= 15;
                _firstLabel = false;
            }

            label.Position = new Vector3(
                x,
                y, 0);

            _gol.AddChild(label);
            ProcessSize(label, false);
            // Returned so callers can keep the label and rewrite its text in Update.
            return label;
        }

        private void AddLabelInFrontSameLine(string text, float size, Color? color = null)
        {
            var label = new LabelNode();
            label.Font = GameFont.Jaunt;
            label.Bold = true;
            label.ScaleTo(size);
            label.ParentAnchor = new Vector2(0, 1);
            label.Origin = new Vector2(0, 1);
            label.Color = color ?? _textColor;
            label.Text = text;

            // X is just past the previous element's scaled width from the row start, and Y is
            // raised by a quarter of its height, so the value reads on the subtitle's line.
            var x2 = Size.Y * 5f + _lastElement.ScaledSize.X;
            var y = _lastElement.Position.Y + _lastElement.ScaledSize.Y * 0.25f;

            if (_firstLabel) {
                y -= 15;
                _firstLabel = false;
            }

            label.Position = new Vector3(
                x2,
                y, 0);

            _gol.AddChild(label);
            ProcessSize(label, false);
        }

        private void AddLabelNoNewline(string text, Color? color = null)
        {
            var label = new LabelNode();
            label.Font = GameFont.Jaunt;
            label.Bold = true;
            label.ScaleTo(ContentScale);
            label.ParentAnchor = new Vector2(0, 1);
            label.Origin = new Vector2(0, 1);
            label.Color = color ?? _textColor;
            label.Text = text;

            var x = Size.Y * 5;
            // Keeps the previous element's Y instead of moving down a row.
            var y = _lastElement.Position.Y;

            if (_firstLabel) {
                y -= 15;
                _firstLabel = false;
            }

            label.Position = new Vector3(
                x,
                y, 0);

            _gol.AddChild(label);

            // Measured with ProcessSizeNoNewLine instead of ProcessSize.
            ProcessSizeNoNewLine(label);
        }

        private void AddContent(string text, Color color)
        {
            var word = new LabelNode();
            word.Font = GameFont.Jaunt;
            word.Bold = true;
            word.ScaleTo(ContentScale);
            word.ParentAnchor = new Vector2(0, 1);
            word.Origin = new Vector2(0, 1);
            word.Color = color;
            word.Text = text;

            var x = Size.Y * 5;
            // Words flow left to right, 3 apart, after the previous element.
            var refX = _lastElement.Position.X + _lastElement.Size.X * _lastElement.Scale.X + 3;
            var refY = _lastElement.Position.Y;

            // A word that would cross MaxX (238) wraps to the row start, 3 below the previous
            // element.
            if (refX + word.Size.X * word.Scale.X > MaxX) {
                refY -= _lastElement.Size.Y * _lastElement.Scale.Y + 3;
                refX = x;
            }

            word.Position = new Vector3(
                refX,
                refY, 0);

            _gol.AddChild(word);

            UpdateSize(word);
            ProcessSize(word, false);
        }
        //End of AddMethods

        public override bool ValueEquals(object other)
        {
            // Anything that is not an Item never matches.
            Item value;
            if (other is Item it) {
                value = it;
            }
            else {
                return false;
            }

            // Matches when the Item's hash equals the stored _hash, so matching follows
            // Item.GetHashCode.
            return GetHash(value) == _hash;
        }

        protected override int GetHash(Item value)
        {
            return value.GetHashCode();
        }

        public override void Update(ClientTime time)
        {
            base.Update(time);

            // Advances the icon animation; its frames reach the sprite through SetItemSprite.
            _itemAnimation?.Update(time.ElapsedSec);

            // These rows depend on the player's current modifiers, so they are recomputed every
            // frame with the same formulas used at creation.
            UpdateCooldownText();
            UpdateAbilityCostText();
            UpdateRestoreHp();
            UpdateRestoreMp();
        }

        private void UpdateCooldownText()
        {
            if (!(_data is EquipmentData e))
                return;

            // _cooldown was set whenever the base cooldown is positive, so it is not null here.
            if (e.Cooldown > 0) {
                var cd = e.Cooldown;
                if (World.Shared?.Player != null) {
                    var v2 = World.Shared.Player.CalculateAbilitySpeedWithout(_value.Data.SlotType);
                    v2 += _value.AbilitySpeed;

                    cd = cd - (cd * v2);
                }

                var t = CreateSubTitle("Cooldown: ") + string.Format("{0:n2}", cd) + "s";
                _cooldown.Text = t;
            }
        }

        private void UpdateAbilityCostText()
        {
            if (!(_data is EquipmentData e))
                return;


            // v is recomputed the same way as in CreateAbilityTooltip: 1 without a player,
            // otherwise the cost bonus plus the item's AbilityCost.
            var v = 1f;
            if (World.Shared?.Player != null) {
                v = World.Shared.Player.CalculateAbilityCostWithout(_value.Data.SlotType);
                v += _value.AbilityCost;
            }

            // Each part is refreshed only if its row was created.
            if (_manaCost != null) {
                var manaCost = e.ManaCost;
                if (World.Shared?.Player != null) {
                    manaCost = (short)(manaCost - (manaCost * v));
                }

                var d = $"{CreateSubTitle("Mana Cost:")} <c#965285>{manaCost}<c/>";
                _manaCost.Text = d;
            }

            //Health cost
            if (_healthCost != null) {
                var healthCost = e.HealthCost;
                healthCost = (short)(healthCost - (healthCost * v));
                // If the result drops to 0 or below, the label keeps its previous text.
                if (healthCost > 0) {
                    var h = $"{CreateSubTitle("Health Cost:")} <c#B2334D>" +
                        $"{healthCost}<c/>";

                    if (_item.Affix is { } && healthCost != e.HealthCost) {
                        var affix = AffixColors[_item.Affix.Tier];
                        var h2 = v;
                        var sign = h2 > 0 ? "+" : "-";
                        h += $" <c#{affix}>({sign}{Math.Abs(h2) * 100:###}%)<c/>";
                    }

                    _healthCost.Text = h;
                }
            }

            //Health cost percent
            if (_healthCostPercent != null) {
                var healthCostPercent = e.HealthCostPercent;
                healthCostPercent = (float)(healthCostPercent - (healthCostPercent * v));
                if (healthCostPercent > 0) {
                    var hp = $"{CreateSubTitle("Health Cost Percent:")} <c#B2334D>" +
                        $"{healthCostPercent * 100:###}%<c/>";

                    if (_item.Affix is { } && !JalbeVia.Tools.Utils.Equals(healthCostPercent, e.HealthCostPercent)) {
                        var affix = AffixColors[_item.Affix.Tier];
                        var h2 = v;
                        var sign = h2 > 0 ? "+" : "-";
                        hp += $" <c#{affix}>({sign}{Math.Abs(h2) * 100:###}%)<c/>";
                    }

                    _healthCostPercent.Text = hp;
                }
            }
        }

        private void UpdateRestoreHp()
        {
            if (_restoreHp == null)
                return;

            // Same restore formula as in CreateMiscTooltip.
            var hp = _data.RestoreHp;
            // Without a player the text is left as it was built.
            if (World.Shared?.Player != null) {
                var potionEfficacy = World.Shared.Player.CalculatePotionEfficacyWithout(_value.Data.SlotType);
                potionEfficacy += _value.PotionEfficacy;
                hp += (int)(_data.RestoreHp * potionEfficacy);
                _restoreHp.Text = $"Restores <c#14CC2C>+{hp} HP<c/>";
            }
        }

        private void UpdateRestoreMp()
        {
            if (_restoreMp == null)
                return;

            // MP follows the same refresh rule as HP.
            var mp = _data.RestoreMp;
            if (World.Shared?.Player != null) {
                var potionEfficacy = World.Shared.Player.CalculatePotionEfficacyWithout(_value.Data.SlotType);
                potionEfficacy += _value.PotionEfficacy;
                mp += (int)(_data.RestoreMp * potionEfficacy);
                _restoreMp.Text = $"Restores <c#14CC2C>+{mp} MP<c/>";
            }
        }
    }
}
