/*
 * Shows a horizontally swipeable strip of the essences the player has discovered but does not own,
 * and keeps the centred one in essenceType. The constructor registers a packet handler and builds
 * the strip and the Close and Select labels. Touch callbacks move ObjLayer, and TouchEnded snaps
 * it back to a whole column. LateUpdate recomputes the centred row and column every frame and
 * fades and scales the entries. Select shows loading dots and raises OnSelectEssence; once a
 * SelectEssence packet arrives, Update removes the menu and raises OnCloseMenu.
 */
using System;
using System.Collections.Generic;
using JalbeVia.Data;
using JalbeVia.Tools;
using WelleMex.Packets;
using WelleMex.Packets.Game;
using WelleMex.Packets.Game.GameServer;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Data;
using FensaLia.Darza.Networking;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using JalbeVia.Structures;

namespace FensaLia.Darza.Game.UI
{
    public class SelectEssenceMenu : SpriteNode
    {
        public delegate void CloseSelectMenu();
        public delegate void SelectEssence(EssenceType essenceType);

        /// <summary>
        /// Raised both by the Close label and by Update once the server response has arrived.
        /// </summary>
        public CloseSelectMenu OnCloseMenu;
        public SelectEssence OnSelectEssence;
        
        private enum ScrollDirection
        {
            None,
            Vertical,
            Horizontal
        }

        /// <summary>
        /// Builds a sprite and a name label and adds both to the given parent column node rather
        /// than to itself; Row and Column record its slot so GetClosest can report it.
        /// </summary>
        private class EssenceDisplay
        {
            public readonly EssenceType EssenceType;
            public readonly ItemObject Sprite;
            public readonly int Row;
            public readonly int Column;
            private float _size;
            
            private LabelNode name;
        
            public EssenceDisplay(float size, EssenceType essenceType, Node parent, int row, int column)
            {
                _size = size;
                EssenceType = essenceType;
                Row = row;
                Column = column;
                Sprite = new ItemObject();
                Sprite.SetSprite(TextureManager.GetEssence(EssenceType));
                Sprite.Size = new Vector2(size, size);
                // Origin (0.5, 0) with anchor (0.5, 0) centres the sprite horizontally on the
                // column node, starting at the node's zero edge; CreateCharDisplay then offsets it
                // by Position.Y.
                Sprite.Origin = new Vector2(0.5f, 0f);
                Sprite.ParentAnchor = new Vector2(0.5f, 0f);
                parent.AddChild(Sprite);
                
                name = new LabelNode();
                name.ForceGameObjectDraw = true;
                name.Font = GameFont.Jaunt;
                // The label is scaled to 30% of the sprite size.
                name.ScaleTo(size * 0.3f);
                name.Origin = new Vector2(0.5f, 1f);
                name.ParentAnchor = new Vector2(0.5f, 0.5f);
                name.Alignment = Alignment.Center;
                name.ParagraphWidth = 300;
                name.Text = Utils.GetEssenceName(essenceType);
                parent.AddChild(name);
            }
        }
        
        /// <summary>
        /// _characters[i] holds the displays of column i and _rows[i] is the node they are attached
        /// to; SortEssences appends to both together, so the indices stay in step.
        /// </summary>
        private readonly List<List<EssenceDisplay>> _characters = new();
        private readonly List<Node> _rows = new();
        private readonly LabelNode select;
        public GameObjectLayer ObjLayer;
        
        private int _touchId = -1;
        private LoadingDots _dots;
        
        /// <summary>
        /// Set by the packet handler and polled in Update.
        /// </summary>
        private GmSelectEssenceResp select_resp;
        private EssenceType essenceType;
        
        public SelectEssenceMenu(Vector2 size) : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Square)
        {
            // The node is 4 units larger than the requested size on each axis.
            Size = size + new Vector2(4);
            SampleState = SampleStates.Point;
            // Fully transparent, so the square draws nothing but the menu still receives touches.
            Color = Color.Black * 0f;
            Touchable = true;
            
            // The handler is removed in OnRemoveFromScene, so it stays registered only while the
            // menu is in a scene.
            Client.AddHandler(GmPacketType.SelectEssence, HandleSelectEssenceResp);
            
            SortEssences();
            
            var title = new LabelNode();
            title.Font = GameFont.Jaunt;
            title.ScaleTo(size.Y * 0.07f);
            title.Origin = new Vector2(0.5f, 1f);
            title.ParentAnchor = new Vector2(0.5f, 0.96f);
            title.Text = "Select an Essence to Collect";
            title.SampleState = SampleStates.Point;
            AddChild(title);
            
            var close = new LabelNode();
            close.SampleState = SampleStates.Point;
            close.Font = GameFont.Jaunt;
            close.ScaleTo(size.Y * 0.07f);
            close.Origin = new Vector2(0.5f, 0f);
            close.ParentAnchor = new Vector2(0.7f, 0.04f);
            close.Touchable = true;
            close.TouchColorShift = true;
            close.OnTouchEnd = delegate(Node n, TouchLocation t, bool contains)
            {
                // contains is false when the finger slid off the label before lifting, so nothing
                // happens then.
                if(!contains) return;
                RemoveFromParent();
                OnCloseMenu?.Invoke();
            };
            close.Text = "Close";
            AddChild(close);
            
            select = new LabelNode();
            select.SampleState = SampleStates.Point;
            select.Font = GameFont.Jaunt;
            select.ScaleTo(size.Y * 0.07f);
            select.Origin = new Vector2(0.5f, 0f);
            select.ParentAnchor = new Vector2(0.3f, 0.04f);
            select.Touchable = true;
            select.TouchColorShift = true;
            select.OnTouchEnd = delegate(Node n, TouchLocation t, bool contains)
            {
                if(!contains) return;
                // The dots stay until Update sees the server response.
                _dots = new LoadingDots(Size);
                AddChild(_dots);
                OnSelect(essenceType);
            };
            select.Text = "Select";
            AddChild(select);

            // The first entry is preselected, matching _row and _column starting at 0; with no
            // entries the Select label is hidden instead.
            if (_characters.Count > 0)
                SetEssence(_characters[0][0].EssenceType);
            else
                select.Hidden = true;
        }
        
        protected override void OnRemoveFromScene(Scene scene)
        {
            base.OnRemoveFromScene(scene);
            Client.RemoveHandler(GmPacketType.SelectEssence, HandleSelectEssenceResp);            
        }

        private bool HandleSelectEssenceResp(GmPacket packet)
        {
            select_resp = (GmSelectEssenceResp)packet;
            return false;
        }
        
        private void SortEssences()
        {
            ObjLayer = new GameObjectLayer();
            ObjLayer.ParentAnchor = new Vector2(0.5f, 0.4f);
            AddChild(ObjLayer);
            
            HashSet<EssenceType> temp = new HashSet<EssenceType>();
            bool alreadyUnlocked = false;

            // The inner loop drops essences already present in Player.Essences, and the HashSet
            // drops repeated entries of DiscoveredEssences.
            foreach (var essence in Player.DiscoveredEssences)
            {
                foreach (var owned in Player.Essences)
                {
                    if (owned.EssenceType == essence)
                    {
                        alreadyUnlocked = true;
                        break;
                    }
                }
                if(!alreadyUnlocked)
                    temp.Add(essence);

                // Reset so the next discovered essence is checked from scratch.
                alreadyUnlocked = false;
            }
            
            foreach (var essence in temp)
            {                
                var row = new List<EssenceDisplay>();
                var character = new Node();
                character.Origin = new Vector2(0.5f, 0f);
                // Each column sits 0.4 * Size.Y to the right of the previous one; with Size.Y =
                // 500 the columns are at X = 0, 200, 400. Every column gets exactly one display,
                // at column index 0.
                character.Position.X = Size.Y * 0.4f * _characters.Count;
                ObjLayer.AddChild(character);
                row.Add(CreateCharDisplay(essence, character, _characters.Count, 0));
                                
                _characters.Add(row);
                _rows.Add(character);
            }
        }
        
        private EssenceDisplay CreateCharDisplay(EssenceType essence, Node parent, int row, int column)
        {
            // The sprite side is 0.2 * Size.Y, so the vertical pitch of 1.4 * size equals 0.28 *
            // Size.Y, the same step TouchMoved and CalcRowColumn use.
            var size = Size.Y * 0.2f;
            
            var display = new EssenceDisplay(size, essence, parent, row, column);
            display.Sprite.Position = new Vector3(0, column * size * 1.4f, 0);
            // The column node's height is set to this sprite's Y offset, so an Origin.Y fraction
            // of the node maps onto the column's vertical extent.
            parent.Size.Y = display.Sprite.Position.Y;
            return display;
        }
        
        private void SetEssence(EssenceType type)
        {
            essenceType = type;
        }
        
        private int _row = 0;
        private int _column = 0;
        private int _lastRow = 0;
        private int _lastColumn = 0;

        private ScrollDirection _scrollDir;
        
        private Vector2 _last;
        
        public override void TouchBegan(TouchLocation touch)
        {
            base.TouchBegan(touch);
            // Only the first finger is tracked; later touches are ignored until it ends.
            if(_touchId != -1) return;
            if (_characters.Count == 0) return;
            _touchId = touch.Id;
            _last = touch.Position;
            // Stops any running snap animation so the drag starts from the current position.
            ObjLayer.RemoveAllActions();
            _rows[_row].RemoveAllActions();
        }

        public override void TouchMoved(TouchLocation touch)
        {
            base.TouchMoved(touch);
            if(_touchId != touch.Id) return;

            switch (_scrollDir)
            {
                case ScrollDirection.None:
                    var diff = touch.Position - _last;
                    // The drag direction is fixed on the dominant axis once movement exceeds 0.5%
                    // of the height, and stays fixed until TouchEnded resets it.
                    if (diff.Length() > Size.Y * 0.005f)
                    {
                        _scrollDir = Math.Abs(diff.X) > Math.Abs(diff.Y) ? ScrollDirection.Horizontal : ScrollDirection.Vertical;
                    }
                    break;
                
                case ScrollDirection.Horizontal:
                    ObjLayer.Position.X += touch.Position.X - _last.X;
                    _last = touch.Position;
                    // At X = 0 the first column is centred and at the lower bound the last one is;
                    // with Size.Y = 500 and 3 columns, X stays in [-400, 0].
                    ObjLayer.Position.X = Math.Max(-Size.Y * 0.4f * (_rows.Count - 1), Math.Min(0, ObjLayer.Position.X));
                    break;
                
                default:
                    var cur = _rows[_row];
                    var row = _characters[_row];
                    // A column with a single entry has nothing to scroll vertically.
                    if (row.Count <= 1) break;

                    // The vertical scroll is kept as the column node's Origin.Y: it is turned into
                    // a pixel offset, moved by the drag, clamped to [-(0.28 * Size.Y) * (count -
                    // 1), 0], then turned back into a fraction.
                    var originY = -cur.Origin.Y * cur.Size.Y;
                    originY += touch.Position.Y - _last.Y;
                    _last = touch.Position;

                    originY = Math.Max(-Size.Y * 0.28f * (row.Count - 1), Math.Min(0, originY));
                    cur.Origin.Y = -originY / cur.Size.Y;
                    break;
            }
        }

        public override void TouchEnded(TouchLocation touch, bool contains)
        {
            base.TouchEnded(touch, contains);
            if(_touchId != touch.Id) return;
            _touchId = -1;

            switch (_scrollDir)
            {
                case ScrollDirection.None:
                    // A tap without a drag selects the entry nearest to the touch point.
                    var closest = GetClosest(touch);
                    _row = closest.Row;
                    _column = closest.Column;
                    break;
                default:
                    CalcRowColumn();
                    break;
            }
            
            // Slides the strip so the chosen column is centred over 0.3 seconds.
            ObjLayer.RunAction(NodeAction.MoveXTo(-_row * Size.Y * 0.4f, StepModifier.QuadInOut, 0.3f));
            
            var count = _characters[_row].Count;
            if (count > 1)
            {
                var char1 = _rows[_row];
                // Origin.Y of column / (count - 1) is 0 for the first entry and 1 for the last.
                char1.RunAction(NodeAction.MoveOriginYTo((float)_column / (count - 1), StepModifier.QuadInOut, 0.3f));
            }

            _scrollDir = ScrollDirection.None;
        }
        
        private EssenceDisplay GetClosest(TouchLocation touch)
        {
            EssenceDisplay closest = null;
            // The large starting distance is beaten by any entry, so the result is null only when
            // there are no entries.
            var closestDist = 999999f;
            // The touch point is measured relative to where ObjLayer is anchored in this menu.
            var offset = touch.Position - Size * ObjLayer.ParentAnchor;

            foreach (var row in _characters)
            {
                foreach (var essence in row)
                {
                    var pos = essence.Sprite.Position * essence.Sprite.Parent.Scale;
                    // This gives the sprite's position in ObjLayer space: scaled by its column
                    // node, shifted by the strip scroll and the column X, minus the column's
                    // vertical scroll.
                    pos += new Vector3(ObjLayer.Position.X + essence.Sprite.Parent.Position.X, -essence.Sprite.Parent.Origin.Y * essence.Sprite.Parent.Size.Y * essence.Sprite.Parent.Scale.Y, 0);
                    var dist = Vector2.Distance(new Vector2(pos.X, pos.Y), offset);
                    if (dist < closestDist)
                    {
                        closestDist = dist;
                        closest = essence;
                    }
                }
            }
            return closest;
        }
        
        private void CalcRowColumn()
        {
            if (_characters.Count == 0) return;

            // Adding half a pitch before dividing rounds to the nearest column. With Size.Y = 500
            // and X = -290: (290 + 100) / 200 = 1.95, which truncates to 1. The clamp keeps the
            // result in [0, count - 1].
            _row = Math.Min(_rows.Count - 1, Math.Max(0, (int)((-ObjLayer.Position.X + Size.Y * 0.2f) / (Size.Y * 0.4f))));

            var row = _rows[_row];
            var chars = _characters[_row];
            // This uses the same nearest rounding for the entry within the column, with pitch 0.28
            // * Size.Y, half pitch 0.14 * Size.Y, and the column's scaled origin offset.
            _column = Math.Min(chars.Count - 1, Math.Max(0, (int)((row.Origin.Y * row.Size.Y * row.Scale.Y + Size.Y * 0.14f) / (Size.Y * 0.28f))));
        }

        public override void Update(ClientTime time)
        {
            base.Update(time);
            
            // Any SelectEssence packet closes the menu; its contents are not inspected here.
            if (select_resp != null)
            {
                if (_dots != null)
                {
                    _dots.RemoveFromParent();
                    _dots = null;
                }
                this.RemoveFromParent();
                OnCloseMenu?.Invoke();
            }
        }

        public override void LateUpdate(ClientTime time)
        { 
            base.LateUpdate(time);
            // Because this runs every frame, including during the snap animation, the chosen
            // essence follows the strip as it moves.
            CalcRowColumn();

            for (var i = 0; i < _rows.Count; i++)
            {
                var character = _rows[i];
                var px = character.Position.X + ObjLayer.Position.X;
                // With f = clamp(1.1 - 1.1 * |px| / (0.3 * Size.Y), 0, 1), the centred column gets
                // f = 1 (alpha 1, scale 1.15), and at |px| ≥ 0.3 * Size.Y it gets f = 0 (alpha
                // 0.2, scale 0.8). With Size.Y = 500 and px = 75, f = 0.55 and alpha = 0.64.
                character.Alpha = 0.2f + Math.Max(0, Math.Min(1, 1.1f - Math.Abs(px) / (Size.Y * 0.3f) * 1.1f)) * 0.8f;
                float e = 0.8f + Math.Max(0, Math.Min(1, 1.1f - Math.Abs(px) / (Size.Y * 0.3f) * 1.1f)) * 0.35f;
                character.Scale = new(e);
                
                foreach (var essence in _characters[i])
                {
                    // This is the sprite's distance from the column's scroll point; within 0.15 *
                    // Size.Y, alpha falls from 1 to 0.5 and scale from 1.2 to 0.6.
                    var py = Math.Abs(essence.Sprite.Position.Y - character.Origin.Y * character.Size.Y * character.Scale.Y);
                    essence.Sprite.Alpha = 0.5f + Math.Max(0, Math.Min(1, 1 - py / (Size.Y * 0.15f))) * 0.5f;
                    float s = 0.6f + Math.Max(0, Math.Min(1, 1 - py / (Size.Y * 0.15f))) * 0.6f;
                    essence.Sprite.Scale = new(s);
                }
            }
            UpdateText();
        }

        private void UpdateText()
        {
            // _lastRow and _lastColumn start at 0 to match the constructor's preselection, so with
            // an empty list this never indexes _characters.
            if (_lastColumn != _column || _lastRow != _row)
            {
                _lastRow = _row;
                _lastColumn = _column;
                SetEssence(_characters[_row][_column].EssenceType);
            }
        }

        /// <summary>
        /// Public, so the event can be raised for any essence, not only the centred one.
        /// </summary>
        public void OnSelect(EssenceType essenceType)
        {
            OnSelectEssence?.Invoke(essenceType);
        }
    }
}
