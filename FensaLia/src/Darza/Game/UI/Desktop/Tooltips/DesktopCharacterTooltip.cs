/*
 * Builds a character tooltip. A layer anchored to the bottom-left corner holds the display sprite,
 * the name and the platform icon. The level, the optional title, the optional guild row, four
 * equipment slots and an optional left-click hint are then placed at ever more negative Y through
 * a running startY value. Each item that has textures gets an Animation whose FrameIncremented
 * callback swaps the sprite stored at the same slot index in _playerItems, so that array and the
 * animation Ids must stay index-aligned. The platform icon is moved right only after everything
 * else is laid out, so it can use the final window width. Equality between tooltips compares the
 * character's GameId.
 */
using System;
using System.Linq;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using JalbeVia.Data;
using JalbeVia.Data.Entities;
using JalbeVia.Data.Items;
using JalbeVia.Structures;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI.Desktop.Tooltips
{
    public class DesktopCharacterTooltip : DesktopTooltip<Character>
    {
        private static readonly Color _textColor = new Color(255, 255, 255);

        private LabelNode _leftClickText;

        /// <summary>
        /// Indexed by equipment slot 0 to 3. An entry stays null when that slot is blank. Animation
        /// callbacks look up their sprite here by slot id.
        /// </summary>
        private ItemObject[] _playerItems;
        /// <summary>
        /// Holds the running animation for each slot. An entry stays null for a blank slot or for
        /// an item whose data has no textures.
        /// </summary>
        private Animation[] _playerItemAnimations;

        /// <summary>
        /// Takes the title id explicitly; -1 or an id missing from GameData.Shared.Titles shows no
        /// title row.
        /// </summary>
        public DesktopCharacterTooltip(Character value, bool showLeftClick, short titleType) : base(value)
        {
            SetWindowColor(UIColors.AccentGray);

            var playerHolder = new GameObjectLayer();
            playerHolder.ParentAnchor = new Vector2(0, 1);
            playerHolder.Origin = new Vector2(0, 1);
            AddChild(playerHolder);

            // Sets the row height for the portrait, the name and the platform icon; later offsets
            // are derived from it.
            int maxHeight = 32;

            //adds texture
            var sprite = new ItemObject();
            sprite.SetSprite(value.DisplaySprite, false);
            sprite.ScaleAspectHeight(maxHeight);
            sprite.Origin = new Vector2(0, 1);
            sprite.Mask1 = value.Mask1;
            sprite.Mask2 = value.Mask2;
            // Only the portrait, name, platform icon, item sprites and hint go through
            // ProcessSize. The level, title, guild and blank-slot icons are added with AddChild
            // alone.
            ProcessSize(sprite, false);
            playerHolder.AddChild(sprite);

            //adds character name
            var txt = new LabelNode();
            txt.SampleState = SampleStates.Point;
            txt.Font = GameFont.Jaunt32;
            txt.Bold = true;
            txt.Text = value.Name;
            txt.Color = _textColor;
            txt.ScaleTo(maxHeight * 0.6f);
            // Caps the name width at 200*0.6=120. A label measuring 300 wide is scaled to 120, and
            // one measuring 100 wide to 60, so long names cannot stretch the tooltip.
            txt.ScaleAspectWidth(Math.Min(txt.Size.X, 200) * 0.6f);
            txt.ParentAnchor = new Vector2(0, 1);
            txt.Origin = new Vector2(0, 1);
            // The name sits 32+6=38 to the right of the portrait. Its Y is -16 + half its scaled
            // height - 4; with a scaled height of 20 that gives -10. The value 16 comes from
            // integer division of maxHeight.
            txt.Position = sprite.Position + new Vector3(maxHeight + 6, -maxHeight / 2 + txt.ScaledSize.Y / 2 - 4, 0);
            playerHolder.AddChild(txt);
            ProcessSize(txt, false);


            var platformSprite = new ItemObject();
            platformSprite.SetSprite(TextureManager.GetPlatformSprite(value.Platform), false);
            platformSprite.ScaleAspectHeight(maxHeight);
            platformSprite.Origin = new Vector2(0, 1);
            // Starts at the name's right edge, and its X is pushed further right at the end of the
            // constructor.
            platformSprite.Position = new Vector3(txt.Position.X + txt.ScaledSize.X, txt.Position.Y + (txt.Scale.Y * 16), 0);
            playerHolder.AddChild(platformSprite);
            ProcessSize(platformSprite, false);


            //adds level
            var level = new PlayerName("Level " + value.Level.ToString(), value.ShieldTier, 16, value.Rank == 4);
            level.ParentAnchor = new Vector2(0, 1);
            level.Origin = new Vector2(0, 1);
            // Places the level row 32+9=41 below the portrait's Y, clearing the portrait row.
            level.Position.Y = sprite.Position.Y - maxHeight - 9;
            level.SetTextColor(_textColor);
            level.GetTextLabel().Outlined = false;
            level.SetTextHeightPercent(0.8f);
            level.SetFont(GameFont.Jaunt32);
            AddChild(level);

            // startY is the layout cursor: each optional row is placed at it and then moves it
            // past itself with a gap (3 here, 10 after the guild).
            float startY = level.Position.Y - level.Size.Y - 3;

            //adds title
            if (titleType!=-1 && GameData.Shared.Titles.ContainsKey(titleType))
            {
                var title = new PlayerTitle(titleType, 16);
                title.ParentAnchor = new Vector2(0, 1);
                title.Origin = new Vector2(0, 1);
                title.Position.Y = startY;
                title.GetTextLabel().Outlined = false;
                title.SetTextHeightPercent(0.8f);
                title.SetFont(GameFont.Jaunt32);
                AddChild(title);

                startY = title.Position.Y - title.Size.Y - 3;
            }

            //adds guild
            if (!string.IsNullOrEmpty(value.GuildName))
            {
                var guild = new GuildDisplay(16,value.GuildName,value.GuildRank,value.GuildLevel);
                guild.ParentAnchor = new Vector2(0, 1);
                guild.Origin = new Vector2(0, 1);
                guild.Position.X = 0;
                guild.Position.Y = startY;
                AddChild(guild);
                startY = guild.Position.Y - guild.Size.Y - 10;
            }


            //weapon icon
            int iconSize = 40;
            int textureSize = 32;
            // iconOffset is (40-32)/2=4, which centres a 32-unit blank-slot texture inside a
            // 40-unit item cell. With 44 between cells, slot X values are 0, 44, 88 and 132.
            int iconOffset = (iconSize - textureSize) / 2;
            int iconDistance = 44;


            _playerItems = new ItemObject[4];
            _playerItemAnimations = new Animation[4];

            // The cast throws if the character's data is not CharacterData. The loop also expects
            // Items and SlotTypes to hold at least four entries.
            var cd = (CharacterData)value.Data;

            for (int i = 0; i < 4; i++)
            {
                var item = value.Items[i];
                if (item.IsBlank)
                {
                    // For a blank slot, shows the slot-type texture tinted grey at 32 units,
                    // nudged by iconOffset into the cell. It is added to the tooltip itself, not
                    // to playerHolder.
                    var icon = new SpriteNode(TextureManager.GetSlotTypeSprite(cd.SlotTypes[i]));
                    icon.ParentAnchor = new Vector2(0, 1);
                    icon.Origin = new Vector2(0, 1);
                    icon.ScaleAspectHeight(textureSize);
                    icon.Position = new Vector3((iconDistance * i) + iconOffset, startY - iconOffset, 0);
                    icon.SampleState = SampleStates.Point;
                    icon.Color = new Color(123, 123, 124);

                    AddChild(icon);
                }
                else
                {

                    var data = item.Data;
                    var itemSprite = new ItemObject();
                    itemSprite.ParentAnchor = new Vector2(0, 1);
                    itemSprite.Origin = new Vector2(0, 1);
                    itemSprite.SetSprite(TextureManager.GetSprite(data.File, data.Index, false), false);
                    itemSprite.ScaleAspectHeight(iconSize);
                    itemSprite.Position = new Vector3((iconDistance * i), startY, 0);
                    playerHolder.AddChild(itemSprite);
                    ProcessSize(itemSprite, false);
                    _playerItems[i] = itemSprite;

                    // Texture entry 0 is used normally and entry 1 for shiny items, so shiny item
                    // data needs at least two texture entries.
                    if (data.Textures.Length != 0)
                    {
                        var index = 0;
                        if (item.Shiny)
                        {
                            index = 1;
                        }

                        var gameAnimation = new Animation(data.File, data.Textures[index], data, false);

                        gameAnimation.Id = i;
                        gameAnimation.SetState(AnimationState.Attack, false);
                        // The callback indexes by the animation's Id, not the loop variable, so
                        // each animation updates only the sprite of its own slot.
                        gameAnimation.FrameIncremented = (id, sprite) =>
                        {
                            _playerItems[id].SetSprite(sprite, true);
                        };

                        _playerItemAnimations[i] = gameAnimation;
                        // Sets the first animation frame right away, so the slot does not show the
                        // static sprite until the first frame increment.
                        _playerItems[i].SetSprite(gameAnimation.Current, true);
                    }
                }
            }


            if (showLeftClick)
            {
                _leftClickText = new LabelNode();
                _leftClickText.Font = GameFont.Jaunt32;
                _leftClickText.Bold = true;
                _leftClickText.Text = "(Left-click for menu)";
                _leftClickText.Color = _textColor;
                _leftClickText.ScaleTo(16);
                _leftClickText.ParentAnchor = new Vector2(0, 1);
                _leftClickText.Origin = new Vector2(0, 1);
                _leftClickText.SampleState = SampleStates.Point;

                // ContentSize is read after the items are placed, so the hint is centred on the
                // width laid out so far.
                var boxDim = this.ContentSize.X;
                var txtWidth = _leftClickText.ScaledSize.X;


                // Centring example: content width 200 and text width 140 give X=30; text wider
                // than the box stays at X=0. Its Y sits 40+4 past the item row.
                _leftClickText.Position = sprite.Position + new Vector3(txtWidth < boxDim ? (boxDim - txtWidth) / 2f : 0, startY - iconSize - 4, 0);
                playerHolder.AddChild(_leftClickText);
                ProcessSize(_leftClickText, false);
            }

            //platformSprite

            var adjustedX = Math.Max(platformSprite.Position.X, _window.Size.X - platformSprite.ScaledSize.X - (platformSprite.Scale.X * 5));

            platformSprite.Position.X = adjustedX;
        }

        /// <summary>
        /// Reads the title from the character itself; showTitle=false hides it even when the id is
        /// valid. The rest of the layout matches the titleType constructor.
        /// </summary>
        public DesktopCharacterTooltip(Character value, bool showLeftClick, bool showTitle = true) : base(value)
        {
            SetWindowColor(UIColors.AccentGray);

            var playerHolder = new GameObjectLayer();
            playerHolder.ParentAnchor = new Vector2(0, 1);
            playerHolder.Origin = new Vector2(0, 1);
            AddChild(playerHolder);

            int maxHeight = 32;

            //adds texture
            var sprite = new ItemObject();
            sprite.SetSprite(value.DisplaySprite, false);
            sprite.ScaleAspectHeight(maxHeight);
            sprite.Origin = new Vector2(0, 1);
            sprite.Mask1 = value.Mask1;
            sprite.Mask2 = value.Mask2;
            ProcessSize(sprite, false);
            playerHolder.AddChild(sprite);

            //adds character name
            var txt = new LabelNode();
            txt.SampleState = SampleStates.Point;
            txt.Font = GameFont.Jaunt32;
            txt.Bold = true;
            txt.Text = value.Name;
            txt.Color = _textColor;
            txt.ScaleTo(maxHeight * 0.6f);
            txt.ScaleAspectWidth(Math.Min(txt.Size.X, 200) * 0.6f);
            txt.ParentAnchor = new Vector2(0, 1);
            txt.Origin = new Vector2(0, 1);
            txt.Position = sprite.Position + new Vector3(maxHeight + 6, -maxHeight / 2 + txt.ScaledSize.Y / 2 - 4, 0);
            playerHolder.AddChild(txt);
            ProcessSize(txt, false);

            var platformSprite = new ItemObject();
            platformSprite.SetSprite(TextureManager.GetPlatformSprite(value.Platform), false);
            platformSprite.ScaleAspectHeight(maxHeight);
            platformSprite.Origin = new Vector2(0, 1);
            platformSprite.Position = new Vector3(txt.Position.X + txt.ScaledSize.X, txt.Position.Y + (txt.Scale.Y * 16), 0);
            playerHolder.AddChild(platformSprite);
            ProcessSize(platformSprite, false);



            //adds level
            var level = new PlayerName("Level " + value.Level.ToString(), value.ShieldTier, 16, value.Rank == 4);
            level.ParentAnchor = new Vector2(0, 1);
            level.Origin = new Vector2(0, 1);
            level.Position.Y = sprite.Position.Y - maxHeight - 9;
            level.SetTextColor(_textColor);
            level.GetTextLabel().Outlined = false;
            level.SetTextHeightPercent(0.8f);
            level.SetFont(GameFont.Jaunt32);
            AddChild(level);

            float startY = level.Position.Y - level.Size.Y - 3;

            //adds title
            if ((value.Title!=-1 && GameData.Shared.Titles.ContainsKey(value.Title)) && showTitle)
            {
                var title = new PlayerTitle(value.Title, 16);
                title.ParentAnchor = new Vector2(0, 1);
                title.Origin = new Vector2(0, 1);
                title.Position.Y = startY;
                title.GetTextLabel().Outlined = false;
                title.SetTextHeightPercent(0.8f);
                title.SetFont(GameFont.Jaunt32);
                AddChild(title);

                startY = title.Position.Y - title.Size.Y - 3;
            }

            //adds guild
            if (!string.IsNullOrEmpty(value.GuildName))
            {
                var guild = new GuildDisplay(16, value.GuildName, value.GuildRank, value.GuildLevel);
                guild.ParentAnchor = new Vector2(0, 1);
                guild.Origin = new Vector2(0, 1);
                guild.Position.X = 0;
                guild.Position.Y = startY;
                AddChild(guild);
                startY = guild.Position.Y - guild.Size.Y - 10;
            }


            //weapon icon
            int iconSize = 40;
            int textureSize = 32;
            int iconOffset = (iconSize - textureSize) / 2;
            int iconDistance = 44;


            _playerItems = new ItemObject[4];
            // Both arrays are rebuilt per instance with four entries each, one per equipment slot
            // read below.
            _playerItemAnimations = new Animation[4];

            var cd = (CharacterData)value.Data;

            // The loop reads exactly four slots and fills the two arrays at the same index.
            for (int i = 0; i < 4; i++)
            {
                var item = value.Items[i];
                if (item.IsBlank)
                {
                    var icon = new SpriteNode(TextureManager.GetSlotTypeSprite(cd.SlotTypes[i]));
                    icon.ParentAnchor = new Vector2(0, 1);
                    icon.Origin = new Vector2(0, 1);
                    icon.ScaleAspectHeight(textureSize);
                    icon.Position = new Vector3((iconDistance * i) + iconOffset, startY - iconOffset, 0);
                    icon.SampleState = SampleStates.Point;
                    icon.Color = new Color(123, 123, 124);

                    AddChild(icon);
                }
                else
                {

                    var data = item.Data;
                    var itemSprite = new ItemObject();
                    itemSprite.ParentAnchor = new Vector2(0, 1);
                    itemSprite.Origin = new Vector2(0, 1);
                    itemSprite.SetSprite(TextureManager.GetSprite(data.File, data.Index, false), false);
                    itemSprite.ScaleAspectHeight(iconSize);
                    itemSprite.Position = new Vector3((iconDistance * i), startY, 0);
                    playerHolder.AddChild(itemSprite);
                    ProcessSize(itemSprite, false);
                    _playerItems[i] = itemSprite;

                    // Items whose data lists no textures keep the static sprite set above and get
                    // no animation.
                    if (data.Textures.Length != 0)
                    {
                        var index = 0;
                        if (item.Shiny)
                        {
                            index = 1;
                        }

                        // Uses texture index 1 for shiny items and 0 otherwise.
                        var gameAnimation = new Animation(data.File, data.Textures[index], data, false);

                        gameAnimation.Id = i;
                        gameAnimation.SetState(AnimationState.Attack, false);
                        gameAnimation.FrameIncremented = (id, sprite) =>
                        {
                            _playerItems[id].SetSprite(sprite, true);
                        };

                        _playerItemAnimations[i] = gameAnimation;
                        _playerItems[i].SetSprite(gameAnimation.Current, true);
                    }
                }
            }


            // Leaving showLeftClick false keeps _leftClickText null, which RemoveLeftClickText
            // relies on to do nothing.
            if (showLeftClick)
            {
                _leftClickText = new LabelNode();
                _leftClickText.Font = GameFont.Jaunt32;
                _leftClickText.Bold = true;
                _leftClickText.Text = "(Left-click for menu)";
                _leftClickText.Color = _textColor;
                _leftClickText.ScaleTo(16);
                _leftClickText.ParentAnchor = new Vector2(0, 1);
                _leftClickText.Origin = new Vector2(0, 1);
                _leftClickText.SampleState = SampleStates.Point;

                var boxDim = this.ContentSize.X;
                var txtWidth = _leftClickText.ScaledSize.X;


                _leftClickText.Position = sprite.Position + new Vector3(txtWidth < boxDim ? (boxDim - txtWidth) / 2f : 0, startY - iconSize - 4, 0);
                playerHolder.AddChild(_leftClickText);
                ProcessSize(_leftClickText, false);
            }

            //platformSprite



            var adjustedX = Math.Max(platformSprite.Position.X, _window.Size.X - platformSprite.ScaledSize.X - (platformSprite.Scale.X * 5));

            platformSprite.Position.X = adjustedX;
        }

        /// <summary>
        /// Detaches the hint and reduces the window height by half the label's unscaled height. The
        /// early return covers tooltips built without the hint.
        /// </summary>
        public void RemoveLeftClickText()
        {
            if (_leftClickText == null)
            {
                return;
            }

            _leftClickText.RemoveFromParent();
            _window.Size -= new Vector2(0, _leftClickText.Size.Y * 0.5f);
        }

        /// <summary>
        /// Any non-Character argument is unequal. Otherwise two characters match when their GameId
        /// equals the hash this tooltip stored, even if the names or items differ.
        /// </summary>
        public override bool ValueEquals(object other)
        {
            if (!(other is Character ch))
            {
                return false;
            }

            return GetHash(ch) == _hash;
        }

        /// <summary>
        /// Uses GameId as the hash, so tooltip identity follows the character's game id alone.
        /// </summary>
        protected override int GetHash(Character value)
        {
            return value.GameId;
        }


    }
}
