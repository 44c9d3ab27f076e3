/*
 * Shows a full-screen class picker: playable classes are read from the object data and grouped
 * into horizontal rows by their first slot type, with each row holding a vertical column of
 * classes. A single tracked touch either taps a class or drags the rows sideways or the current
 * row up and down. On release the grid animates to snap onto the chosen cell. Every LateUpdate
 * recomputes the selected cell, fades and scales entries by their distance from center, and
 * refreshes the name, description, difficulty shield and lock. Create sends a create request; the
 * handler only stores the response, and Update then loads the new character and closes the menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalbeVia.Data.Entities;
using JalbeVia.Structures;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using WelleMex.Packets;
using WelleMex.Packets.Game;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Game.GameServer;
using FensaLia.Darza.Networking;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI.Menus
{
    public class CreateCharacterMenu : SpriteNode
    {
        /// <summary>
        /// Outer index is the row, one per distinct first slot type; inner index is the column.
        /// Rows fill in data order, and the constructor needs at least one entry because it selects
        /// [0][0].
        /// </summary>
        private readonly List<List<CharDisplay>> _characters = new List<List<CharDisplay>>();
        private readonly LabelNode _create;
        private readonly LabelNode _name;
        private readonly LabelNode _description;
        /// <summary>
        /// Row container nodes, index-aligned with _characters; each row's Origin.Y, as a 0..1
        /// fraction of its Size.Y, is that row's vertical scroll position.
        /// </summary>
        private readonly List<Node> _rows = new List<Node>();
        private readonly SpriteNode _shield;

        private GameObjectLayer _objLayer;
        private LoadingDots _dots;

        /// <summary>
        /// Id of the touch that owns the current drag, or -1 when there is none; other touches are
        /// ignored until it ends.
        /// </summary>
        private int _touchId = -1;
        private readonly SpriteNode _lock;

        public CreateCharacterMenu(Vector2 size, int objId) : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Square)
        {
            Size = size + new Vector2(4);
            SampleState = SampleStates.Point;
            Color = Color.Black * 0.7f;
            Touchable = true;

            // Paired with the removal in OnRemoveFromScene.
            Client.AddHandler(GmPacketType.GmCreateResp, HandleCreateResp);

            SortCharacters();

            var close = new LabelNode {Font = GameFont.Jaunt};
            close.ScaleTo(size.Y * 0.07f);
            close.Origin = new Vector2(0.5f, 0);
            close.ParentAnchor = new Vector2(0.7f, 0.04f);
            close.Touchable = true;
            close.TouchColorShift = true;
            close.OnTouchEnd = (n, t, c) =>
                               {
                                   if (!c) return;
                                   RemoveFromParent();
                               };
            close.Text = "Close";
            AddChild(close);

            _create = new LabelNode {Font = GameFont.Jaunt};
            _create.ScaleTo(size.Y * 0.07f);
            _create.Origin = new Vector2(0.5f, 0);
            _create.ParentAnchor = new Vector2(0.3f, 0.04f);
            _create.Touchable = true;
            _create.TouchColorShift = true;
            _create.OnTouchEnd = (n, t, c) =>
                                 {
                                     if (!c || _currentData == null) return;
                                     // The dots cover the menu until Update sees the create
                                     // response.
                                     _dots = new LoadingDots(Size);
                                     AddChild(_dots);
                                     Client.SendPacket(
                                         new GmCreate {ObjectId = objId, CharacterType = _currentData.Type});
                                 };
            _create.Text = "Create";
            AddChild(_create);

            _name = new LabelNode {Font = GameFont.Jaunt, Bold = true, Outlined = true};
            _name.ScaleTo(size.Y * 0.07f);
            _name.Origin = new Vector2(0f, 1f);
            _name.ParentAnchor = new Vector2(0.1f, 0.35f);
            AddChild(_name);

            _description = new LabelNode {Font = GameFont.Jaunt, Bold = true, Outlined = true};
            _description.ScaleTo(size.Y * 0.05f);
            _description.Color = new Color(0.85f, 0.85f, 0.85f, 1);
            _description.Origin = new Vector2(0.5f, 1f);
            _description.ParentAnchor = new Vector2(0.5f, 0.346f);
            _description.ScaledParagraphWidth = Size.X * 0.4f;
            AddChild(_description);

            var difficultyLabel = new LabelNode {Font = GameFont.Jaunt32};
            difficultyLabel.ScaleTo(size.Y * 0.035f);
            difficultyLabel.Color = new Color(0.75f, 0.75f, 0.75f, 1);
            difficultyLabel.Origin = new Vector2(0f, 1f);
            difficultyLabel.ParentAnchor = _name.ParentAnchor;
            difficultyLabel.Position.Y -= size.Y * 0.09f;
            difficultyLabel.Text = "Difficulty";
            AddChild(difficultyLabel);

            _lock = new SpriteNode(TextureManager.LocalTextures.UI,
                                   TextureManager.LocalSprites.Lock) {ParentAnchor = new Vector2(0.5f, 0.48f)};
            _lock.SampleState = SampleStates.Point;
            _lock.ScaleAspectHeight(Size.Y * 0.11f);
            AddChild(_lock);

            _shield = new SpriteNode(TextureManager.GetShieldTier(0));
            _shield.ScaleAspectHeight(size.Y * 0.055f);
            _shield.Origin = new Vector2(0f, 1f);
            _shield.ParentAnchor = new Vector2(_name.ParentAnchor.X, _name.ParentAnchor.Y - 0.14f);
            _shield.SampleState = SampleStates.Point;
            AddChild(_shield);

            // Selects the first class of the first row; this throws if no playable class was
            // found.
            SetCharacter(_characters[0][0].Data);
        }

        protected override void OnRemoveFromScene(Scene scene)
        {
            base.OnRemoveFromScene(scene);
            Client.RemoveHandler(GmPacketType.GmCreateResp, HandleCreateResp);
        }

        private GmCreateResp _createResp;
        /// <summary>
        /// Only stores the response; it is acted on in the next Update.
        /// </summary>
        private bool HandleCreateResp(GmPacket packet)
        {
            _createResp = (GmCreateResp)packet;
            return false;
        }

        private void SortCharacters()
        {
            _objLayer = new GameObjectLayer {ParentAnchor = new Vector2(0.5f, 0.4f)};
            AddChild(_objLayer);
            // Classes are looked up by consecutive object ids from 512 upward. The scan stops at
            // the first id that is missing or is not character data, while non-playable entries
            // are skipped without ending it.
            short i = 512;
            while (true)
            {
                if (!DataManager.Data.Objects.TryGetValue(i, out var data)) break;
                if (!(data is CharacterData cData)) break;
                i++;
                if (cData.NotPlayable) continue;
                var sorted = false;
                for (var j = 0; j < _characters.Count; j++)
                {
                    var row = _characters[j];
                    // Classes sharing a first slot type share a row, so each row is matched by its
                    // first member.
                    if (cData.SlotTypes[0] == row[0].Data.SlotTypes[0])
                    {
                        row.Add(CreateCharDisplay(cData, _rows[j], j, row.Count));
                        sorted = true;
                        break;
                    }
                }

                if (sorted) continue;
                var newRow = new List<CharDisplay>();
                var node = new Node {Origin = new Vector2(0.5f, 0)};
                // Rows sit Size.Y * 0.4 apart on X, the spacing that TouchMoved, TouchEnded and
                // CalcRowColumn also use; with Size.Y 500, row index 2 is at X 400.
                node.Position.X = Size.Y * 0.4f * _characters.Count;
                _objLayer.AddChild(node);
                newRow.Add(CreateCharDisplay(cData, node, _characters.Count, 0));
                _characters.Add(newRow);
                _rows.Add(node);
            }
        }

        private CharDisplay CreateCharDisplay(CharacterData data, Node parent, int row, int column)
        {
            var charS = Size.Y * 0.2f;
            var display = new CharDisplay(charS, data, parent, row, column);
            // Columns step by charS * 1.4, which equals Size.Y * 0.28, the same step used by
            // CalcRowColumn and the vertical clamp.
            display.Sprite.Position = new Vector3(0, column * charS * 1.4f, 0);
            // Leaves the row height equal to the offset of its last column, so Origin.Y 0 shows
            // the first column and 1 the last. A one-column row keeps height 0, which is why
            // vertical drags skip such rows.
            parent.Size.Y = display.Sprite.Position.Y;
            return display;
        }

        private void SetCharacter(CharacterData data)
        {
            // A class not in the player's unlocked list shows its unlock text and the lock icon,
            // and Create is hidden.
            var locked = !Player.UnlockedClasses.Contains(data.Type);
            _name.Text = data.Id;
            _description.Text = locked ? data.UnlockText : data.Description;
            _shield.SetSprite(TextureManager.GetShieldTier(data.Difficulty), false);
            _lock.Hidden = !locked;
            _create.Hidden = locked;
            _currentData = data;
        }

        #region Scrolling

        private int _row, _column, _lastRow, _lastColumn;
        private ScrollDirection _scrollDir;
        private CharacterData _currentData;
        private Vector2 _last;

        private enum ScrollDirection
        {
            None,
            Vertical,
            Horizontal
        }

        public override void TouchBegan(TouchLocation touch)
        {
            base.TouchBegan(touch);
            if (_touchId != -1) return;
            _touchId = touch.Id;
            _last = touch.Position;
            // Stops any running snap animations so the drag starts from where the grid currently
            // is.
            _objLayer.RemoveAllActions();
            _rows[_row].RemoveAllActions();
        }

        public override void TouchMoved(TouchLocation touch)
        {
            base.TouchMoved(touch);
            if (_touchId != touch.Id) return;
            if (_scrollDir == ScrollDirection.None)
            {
                var delta = touch.Position - _last;
                // Direction is fixed once the finger moves more than Size.Y * 0.005 and is kept
                // until release. _last is not advanced before that, so the first scroll step also
                // includes the movement that decided the direction.
                if (delta.Length() > Size.Y * 0.005f)
                    _scrollDir = Math.Abs(delta.X) > Math.Abs(delta.Y)
                                     ? ScrollDirection.Horizontal
                                     : ScrollDirection.Vertical;
            }
            else if (_scrollDir == ScrollDirection.Horizontal)
            {
                _objLayer.Position.X += touch.Position.X - _last.X;
                _last = touch.Position;
                // Clamps between 0, where the first row is centered, and minus the offset of the
                // last row.
                _objLayer.Position.X = Math.Max(-Size.Y * 0.4f * (_rows.Count - 1), Math.Min(0, _objLayer.Position.X));
            }
            else
            {
                var node = _rows[_row];
                var row = _characters[_row];
                if (row.Count <= 1) return;
                // Converts the fractional origin to a pixel offset, applies the drag and clamps it
                // to [-(columns - 1) * 0.28 * Size.Y, 0]. For example, three columns at Size.Y 500
                // give a row height of 280, and relY -140 maps back to Origin.Y 0.5.
                var relY = -node.Origin.Y * node.Size.Y;
                relY += touch.Position.Y - _last.Y;
                _last = touch.Position;
                relY = Math.Max(-Size.Y * 0.28f * (row.Count - 1), Math.Min(0, relY));
                node.Origin.Y = -relY / node.Size.Y;
            }
        }

        public override void TouchEnded(TouchLocation touch, bool contains)
        {
            base.TouchEnded(touch, contains);
            if (_touchId != touch.Id) return;
            _touchId = -1;
            // No direction chosen means the touch never moved far enough, so it is treated as a
            // tap on the nearest class.
            if (_scrollDir == ScrollDirection.None)
            {
                var clicked = GetClosest(touch);
                _row = clicked.Row;
                _column = clicked.Column;
            }
            else CalcRowColumn();

            // Both snaps take 0.3 s. The row origin goes to column / (columns - 1), so column 1 of
            // 3 gives 0.5; single-column rows are not animated, which avoids dividing by zero.
            _objLayer.RunAction(NodeAction.MoveXTo(-_row * Size.Y * 0.4f, StepModifier.OutCubic, 0.3f));
            var amtOfColumns = _characters[_row].Count;
            if (amtOfColumns > 1)
                _rows[_row].RunAction(NodeAction.MoveOriginYTo(_column / (float)(amtOfColumns - 1),
                                                               StepModifier.OutCubic, 0.3f));

            _scrollDir = ScrollDirection.None;
        }

        private CharDisplay GetClosest(TouchLocation touch)
        {
            CharDisplay closest = null;
            var closestDist = 999999f;
            // Touch point relative to the layer's anchor, the frame in which the sprite offsets
            // below are built.
            var point = touch.Position - Size * _objLayer.ParentAnchor;
            foreach (var row in _characters)
                foreach (var charDisp in row)
                {
                    // Sprite position scaled by its row, shifted by the layer and row X, and moved
                    // up by the row's scrolled origin offset.
                    var pos = charDisp.Sprite.Position * charDisp.Sprite.Parent.Scale;
                    pos += new Vector3(_objLayer.Position.X, 0, 0) + new Vector3(charDisp.Sprite.Parent.Position.X, 0, 0);
                    pos.Y -= charDisp.Sprite.Parent.Origin.Y * charDisp.Sprite.Parent.Size.Y * charDisp.Sprite.Parent.Scale.Y;
                    var dist = Vector2.Distance(new Vector2(pos.X, pos.Y), point);
                    if (!(dist < closestDist)) continue;
                    closestDist = dist;
                    closest = charDisp;
                }

            return closest;
        }

        private void CalcRowColumn()
        {
            // Rounds to the nearest row by adding half a spacing before truncating: with Size.Y
            // 500, X -290 gives (290 + 100) / 200 = 1.95, row 1, and X -310 gives 2.05, row 2.
            // Results are clamped to valid indices, and the column uses the same scheme with step
            // 0.28 and half step 0.14.
            _row = Math.Min(_rows.Count - 1, Math.Max(0, (int)((-_objLayer.Position.X + Size.Y * 0.2f) / (Size.Y * 0.4f))));
            var node = _rows[_row];
            var row = _characters[_row];
            _column = Math.Min(row.Count - 1, Math.Max(0,
                                                       (int)((node.Origin.Y * node.Size.Y * node.Scale.Y + Size.Y * 0.14f)
                                                            / (Size.Y * 0.28f))));
        }

        #endregion

        public override void Update(ClientTime time)
        {
            base.Update(time);
            // The stored response is handled here rather than in the packet handler. A negative
            // CharacterId only removes the loading dots and leaves the menu open.
            if (_createResp != null)
            {
                if (_dots != null)
                {
                    _dots.RemoveFromParent();
                    _dots = null;
                }

                if (_createResp.CharacterId >= 0)
                {
                    Client.SendPacket(new GmLoad {CharacterId = _createResp.CharacterId});
                    Client.CurrentCharacter = _createResp.CharacterId;
                    RemoveFromParent();
                }
            }
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
            // Recomputing every frame keeps the selected class and its text in step with the grid
            // while it scrolls or animates.
            CalcRowColumn();
            for (var i = 0; i < _rows.Count; i++)
            {
                var row = _rows[i];
                var rowPos = row.Position.X + _objLayer.Position.X;
                // The closeness factor is 1.1 - |rowPos| / (0.3 * Size.Y) * 1.1, clamped to 0..1.
                // A centered row gets alpha 1 and scale 1.15; a row 0.3 * Size.Y or more away gets
                // alpha 0.5 and scale 0.8.
                row.Alpha = 0.5f + Math.Max(0, Math.Min(1, 1.1f - Math.Abs(rowPos) / (Size.Y * 0.3f) * 1.1f)) * 0.5f;
                var rowScale = 0.8f + Math.Max(0, Math.Min(1, 1.1f - Math.Abs(rowPos) / (Size.Y * 0.3f) * 1.1f)) * 0.35f;
                row.Scale = new Vector3(rowScale, rowScale, rowScale);

                var chars = _characters[i];
                for (var j = 0; j < chars.Count; j++)
                {
                    var charDisp = chars[j];
                    // Distance from this sprite to the row's current scroll offset. Within Size.Y
                    // * 0.15 the sprite ramps from alpha 0.5 and scale 0.6 up to alpha 1 and scale
                    // 1.2.
                    var dist = Math.Abs(charDisp.Sprite.Position.Y - row.Origin.Y * row.Size.Y * row.Scale.Y);
                    charDisp.Sprite.Alpha = 0.5f + Math.Max(0, Math.Min(1, 1f - dist / (Size.Y * 0.15f))) * 0.5f;
                    var charDispScale = 0.6f + Math.Max(0, Math.Min(1, 1f - dist / (Size.Y * 0.15f))) * 0.6f;
                    charDisp.Sprite.Scale = new Vector3(charDispScale, charDispScale, charDispScale);
                }
            }

            UpdateText();
        }

        private void UpdateText()
        {
            // Calls SetCharacter only when the selected cell changes. Both indices start at 0,
            // matching the class the constructor already selected.
            if (_lastColumn == _column && _lastRow == _row) return;
            _lastRow = _row;
            _lastColumn = _column;
            SetCharacter(_characters[_row][_column].Data);
        }

        /// <summary>
        /// Pairs one class with its grid cell and the sprite placed in its row node.
        /// </summary>
        private class CharDisplay
        {
            public readonly CharacterData Data;
            public readonly int Column;
            public readonly int Row;
            public readonly ItemObject Sprite;
            private float _size;

            public CharDisplay(float size, CharacterData data, Node parent, int row, int column)
            {
                _size = size;
                Data = data;
                Row = row;
                Column = column;
                Sprite = new ItemObject();
                Sprite.SetSprite(TextureManager.GetCharacterSprite(data.File, data.Index));
                Sprite.Size = new Vector2(size, size);
                Sprite.Origin = new Vector2(0.5f, 0f);
                Sprite.ParentAnchor = new Vector2(0.5f, 0f);
                parent.AddChild(Sprite);
            }
        }
    }
}
