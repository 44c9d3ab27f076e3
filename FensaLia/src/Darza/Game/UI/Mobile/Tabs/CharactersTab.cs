/*
 * Shows a slide-in tab that lists up to six characters from the world. Each row shows a sprite, a
 * name with the level and four equipment slots. The constructor stacks six CharacterDisplay rows
 * up from the bottom-right corner. AddElement records each row's resting X and then pushes the row
 * off to the right. OnOpen and OnClose play staggered horizontal moves between those two
 * positions. While the tab is visible, each LateUpdate asks World.Shared for sorted characters and
 * hands one to each row. Each row caches its last sprite type, label text and item types, so
 * sprites and animations are rebuilt only when something changes.
 */
using System;
using System.Collections.Generic;
using JalbeVia.Data;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using FensaLia.Darza.Game.Objects;
using JalbeVia.Structures;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI.Mobile.Tabs
{
    public class CharactersTab : Tab
    {
        /// <summary>
        /// _width is the first row's width plus DarzaWindow.WidthOffset, set in the constructor, so
        /// the tab reports 1.33 times that.
        /// </summary>
        public override float Width => _width * 1.33f;
        public override float ButtonScale => 1.3f;
        protected override bool BackgroundTouchable => false;

        /// <summary>
        /// This list gives the stagger order for OnOpen and OnClose. _positions maps each node to
        /// its resting X. AddElement is the only place that fills both.
        /// </summary>
        private readonly List<Node> _elements = new List<Node>();
        private readonly Dictionary<Node, float> _positions = new Dictionary<Node, float>();
        /// <summary>
        /// Stays zero until the first row is built. After that, every row shares this value.
        /// </summary>
        private float _width;
        /// <summary>
        /// The array length sets the number of rows, each row's height and how many characters
        /// LateUpdate asks for.
        /// </summary>
        private readonly CharacterDisplay[] _displays = new CharacterDisplay[6];

        public CharactersTab(Vector2 screenSize) : base(screenSize)
        {
            var obj = new GameObjectLayer();
            AddChild(obj);

            // Rows split the screen height evenly. For example, a 720-high screen gives rows 120
            // high.
            float height = screenSize.Y / _displays.Length;
            for (int i = 0; i < _displays.Length; i++)
            {
                CharacterDisplay display = new CharacterDisplay(height, obj);
                display.ParentAnchor = new Vector2(1, 1);
                display.Origin = new Vector2(0, 1);

                // _width starts at zero, so only the first row sets it and later rows reuse it.
                if (Math.Abs(_width) < Float_Tolerance)
                    _width = display.Size.X + DarzaWindow.WidthOffset;

                // The anchor is the parent's (1,1) corner and the origin is the row's (0,1)
                // corner, so X = -_width sets the row's left edge _width in from the right. Y
                // steps by one row height per index. Row 0 sits at the anchored edge and row 5 is
                // furthest from it; for example, with height 120, row 2 is offset by -240.
                display.Position = new Vector3(-_width,
                                               -height * i, 0);

                AddChild(display);
                // Position must be final before this call, because AddElement stores the current X
                // as the resting position.
                AddElement(display);

                _displays[i] = display;
            }
        }

        /// <summary>
        /// Stores the resting X and then shifts the node right by 1.2 times the larger of the tab
        /// width and the node width, so the tab starts closed and off-screen. For example, _width
        /// 450 and a node width of 450 give a 540 shift. Dictionary.Add throws if the same node is
        /// added twice.
        /// </summary>
        private void AddElement(Node element)
        {
            _elements.Add(element);
            _positions.Add(element, element.Position.X);
            element.Position.X += Math.Max(_width * 1.2f, element.Size.X * 1.2f);
        }

        public override Node CreateButton()
        {
            return new SpriteNode(TextureManager.GetUI(FensaLia.Data.UI.Character));
        }

        protected override void OnClose(float time)
        {
            // Each move takes 65% of the given time. The staggered start delays are spread across
            // 24% of it.
            float optionTime = time * 0.65f;
            float pause = (time * 0.24f);

            int count = _elements.Count;
            float contentWidth = _width;
            // Element i waits pause * i / count before moving. For example, with time 1 and 6 rows
            // the waits are 0, 0.04, 0.08 up to 0.2, so the last row finishes at 0.85.
            for (int i = 0; i < count; i++)
            {
                Node element = _elements[i];
                float pos = _positions[element];

                // Snaps the node back to its resting X and cancels any running action, so a close
                // that interrupts an open still starts from a known spot.
                element.Position.X = pos;
                element.RemoveAllActions();
                element.RunAction(
                    NodeAction.Sequence(
                        NodeAction.Wait(pause * (i / (float)count)),
                        NodeAction.MoveXTo(pos + Math.Max(contentWidth * 1.2f, element.Size.X * 1.2f), StepModifier.SlowStart, optionTime)
                    )
                );
            }
        }

        protected override void OnOpen(float time)
        {
            float optionTime = time * 0.65f;
            float pause = (time * 0.24f);

            int count = _elements.Count;
            float contentWidth = _width;
            for (int i = 0; i < count; i++)
            {
                Node element = _elements[i];
                float pos = _positions[element];

                // This is the reverse of OnClose: the node starts off to the right and eases in to
                // its resting X with SlowFinish.
                element.Position.X = pos + Math.Max(contentWidth * 1.2f, element.Size.X * 1.2f);
                element.RemoveAllActions();
                element.RunAction(
                    NodeAction.Sequence(
                        NodeAction.Wait(pause * (i / (float)count)),
                        NodeAction.MoveXTo(pos, StepModifier.SlowFinish, optionTime)
                    )
                );
            }
        }

        /// <summary>
        /// Skips row updates while there is no world or player, or while the tab is hidden, so a
        /// closed tab does no per-frame work.
        /// </summary>
        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);

            if (World.Shared == null || World.Shared.Player == null)
                return;

            if (Hidden)
                return;

            // Asks for at most as many characters as there are rows. The returned array may be
            // shorter.
            Entity[] others = World.Shared.GetSortedCharacters(_displays.Length);
            for (int i = 0; i < _displays.Length; i++)
            {
                // Rows past the end of the list are hidden, which also clears their entity through
                // SetHidden.
                if (i < others.Length)
                    _displays[i].SetCharacter(others[i]);
                else
                    _displays[i].SetHidden(true);
            }
        }

        /// <summary>
        /// One row: the entity sprite, a label with the name and level, and four equipment slots.
        /// Each slot holds an item sprite that swaps with an empty-slot placeholder.
        /// </summary>
        private class CharacterDisplay : Node
        {
            /// <summary>
            /// Slot index i matches ch.Items[i] for indices 0 to 3.
            /// </summary>
            private readonly ItemObject[] _equips = new ItemObject[4];
            /// <summary>
            /// Holds the animation built for each slot, so its frame callback keeps updating the
            /// slot. It is cleared whenever that slot's item type changes.
            /// </summary>
            private readonly Animation[] _itemAnimations = new Animation[4];

            private readonly ItemObject _character;
            private readonly LabelNode _name;
            private readonly SpriteNode[] _placeholders = new SpriteNode[4];
            /// <summary>
            /// Last item type shown per slot. It starts at 0, which SetHidden treats as an empty
            /// slot because the check is &lt;= 0.
            /// </summary>
            private readonly short[] _items = new short[4];

            private Entity _char;
            /// <summary>
            /// The sprite is reloaded only when the entity's DisplayType differs from this cached
            /// value.
            /// </summary>
            private short _charType;
            private string _labelText;

            public CharacterDisplay(float height, GameObjectLayer objLayer)
            {
                Touchable = true;

                // The sprite is 85% of the row height and inset by half the leftover space. For
                // example, height 120 gives a size of 102 and an offset of 9.
                float charSize = height * 0.85f;
                _character = new ItemObject();
                _character.ParentAnchor = new Vector2(0, 0.5f);
                _character.Origin = new Vector2(0, 0.5f);
                _character.Position.X = (height - charSize) * 0.5f;
                AddChild(_character);
                objLayer.AddDrawOnly(_character);

                _name = new LabelNode();
                _name.Font = GameFont.Jaunt32;
                _name.ScaleTo(height * 0.25f);
                _name.Origin = new Vector2(0, 1);
                _name.ParentAnchor = new Vector2(0, 1);
                // The label starts at x = height, just right of the sprite's square. Its Y offset
                // scales with the label's own scale.
                _name.Position = new Vector3(height, _name.Scale.Y * -12, 0);
                _name.SampleState = SampleStates.Point;
                _name.ForceGameObjectDraw = true;
                AddChild(_name);
                objLayer.AddDrawOnly(_name);

                // Slot icons are 60% of the row height and spaced 1.1 sizes apart from x = height.
                // For example, with height 120 the size is 72, the X positions are 120, 199.2,
                // 278.4 and 357.6, and each slot sits 9 down from the top.
                float itemsSize = height * 0.6f;
                for (int i = 0; i < 4; i++)
                {
                    ItemObject item = new ItemObject();
                    item.Origin = new Vector2(0, 0);
                    item.ParentAnchor = new Vector2(0, 0);
                    item.Position = new Vector3(height + itemsSize * 1.1f * i, height * 0.075f, 0);
                    item.Hidden = true;
                    AddChild(item);
                    objLayer.AddDrawOnly(item);

                    _equips[i] = item;

                    SpriteNode placehold = new SpriteNode(TextureManager.GetSlotTypeSprite(SlotType.Unknown));
                    placehold.ScaleAspectHeight(itemsSize);
                    placehold.ParentAnchor = new Vector2(0, 0);
                    placehold.Origin = new Vector2(0, 0);
                    // The placeholder sits exactly on the item, so each slot shows either the item
                    // or the placeholder.
                    placehold.Position = item.Position;
                    placehold.SampleState = SampleStates.Point;
                    AddChild(placehold);

                    _placeholders[i] = placehold;
                }

                // Width is the last slot's X plus 1.3 slot sizes, for example 357.6 + 93.6 = 451.2
                // for height 120. The tab reads this width to set _width.
                Size = new Vector2(_equips[3].Position.X + itemsSize * 1.3f, height);
            }

            /// <summary>
            /// Updates the row for an entity. Entities that are not Characters get a sprite and
            /// name but all four placeholders. Characters also get their level in the label and
            /// their equipped items.
            /// </summary>
            public void SetCharacter(Entity ent)
            {
                _char = ent;
                Character ch = ent as Character;

                // Making the row visible reapplies each slot's visibility from the cached _items
                // before the loop below updates the types.
                SetHidden(false);

                short type = ent.DisplayType;
                // Reloads and rescales the sprite only when the display type changes. The masks
                // are copied on every call.
                if (type != _charType)
                {
                    _charType = type;

                    _character.SetSprite(ent.DisplaySprite, false);
                    _character.ScaleAspectHeight(Size.Y * 0.85f);
                }
                _character.Mask1 = ent.Mask1;
                _character.Mask2 = ent.Mask2;

                // A null name becomes empty, and the label text is set only when the composed
                // string changes. For example, "Aria" at level 12 gives "Aria - Lvl 12".
                string newText = (ent.Name ?? "");
                if (ch != null)
                    newText += string.Format(" - Lvl {0}", ch.Level);
                if (newText != _labelText)
                {
                    _labelText = newText;
                    _name.Text = newText;
                }

                // NPCs get the minimap NPC colour. For Characters, LateUpdate sets the colour
                // again every frame.
                if (ent.Npc)
                    _name.Color = Minimap.NpcColor;

                for (int i = 0; i < 4; i++)
                {
                    ItemObject obj = _equips[i];
                    SpriteNode slot = _placeholders[i];
                    if (ch == null)
                    {
                        obj.Hidden = true;
                        slot.Hidden = false;
                    }
                    else
                    {
                        Item item = ch.Items[i];
                        // The slot is rebuilt only when the item type changes, so a change in
                        // Shiny alone with the same type keeps the current sprite.
                        if (_items[i] != item.Type)
                        {
                            _itemAnimations[i] = null;

                            _items[i] = item.Type;
                            if (item.IsBlank)
                            {
                                obj.Hidden = true;
                                slot.Hidden = false;
                            }
                            else
                            {
                                obj.Hidden = false;
                                slot.Hidden = true;

                                var itemData = item.Data;
                                obj.SetSprite(TextureManager.GetSprite(itemData.File, (int)itemData.Index), false);
                                obj.ScaleAspectHeight(Size.Y * 0.6f);

                                // When the item data lists textures, an animation is built in the
                                // Attack state. It uses texture 1 for shiny items and texture 0
                                // otherwise. Its first frame replaces the static sprite.
                                if (itemData.Textures.Length > 0)
                                {
                                    int tex = 0;
                                    if (item.Shiny)
                                        tex = 1;

                                    Animation itemAnim = new Animation(itemData.File, itemData.Textures[tex], itemData);
                                    itemAnim.Id = i;
                                    itemAnim.SetState(AnimationState.Attack, false);
                                    // The animation's Id is set to the slot index, so the callback
                                    // finds the right slot to update on each new frame.
                                    itemAnim.FrameIncremented = (id, sprite) =>
                                    {
                                        _equips[id].SetSprite(sprite, true);
                                    };
                                    _itemAnimations[i] = itemAnim;
                                    _equips[i].SetSprite(itemAnim.Current, true);
                                }
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Opens the tooltip only when the touch ends inside this row and the shown entity
            /// still belongs to a world.
            /// </summary>
            public override void TouchEnded(Microsoft.Xna.Framework.Input.Touch.TouchLocation touch, bool contains)
            {
                base.TouchEnded(touch, contains);

                if (contains && _char != null && _char.World != null && World.Shared != null)
                     World.Shared.ShowTooltip(_char, false);
            }

            /// <summary>
            /// Refreshes the name colour each frame for Characters: the locked colour while Locked
            /// is set, white otherwise.
            /// </summary>
            public override void LateUpdate(ClientTime time)
            {
                base.LateUpdate(time);

                Character ch = _char as Character;
                if (ch != null)
                {
                    if (ch.Locked)
                        _name.Color = Minimap.LockedColor;
                    else
                        _name.Color = Color.White;
                }
            }

            /// <summary>
            /// Hiding clears _char, so touches and LateUpdate stop acting on a stale entity.
            /// Showing restores each slot from _items: a type of 0 or less shows the placeholder,
            /// anything else shows the item.
            /// </summary>
            public void SetHidden(bool hidden)
            {
                Hidden = hidden;
                _character.Hidden = hidden;
                _name.Hidden = hidden;
                if (hidden)
                {
                    _char = null;
                    for (int i = 0; i < 4; i++)
                        _equips[i].Hidden = true;
                }
                else
                {
                    for (int i = 0; i < 4; i++)
                    {
                        bool slot = _items[i] <= 0;
                        _equips[i].Hidden = slot;
                        _placeholders[i].Hidden = !slot;
                    }
                }
            }
        }
    }
}
