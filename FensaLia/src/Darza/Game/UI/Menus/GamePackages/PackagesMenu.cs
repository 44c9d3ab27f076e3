/*
 * A dimmed full-screen menu that lists the packages the player has not bought in one vertical
 * strip on the left, and shows a PackageItems panel for the chosen package on the right. Only one
 * finger is tracked at a time. A short move fixes the scroll axis: horizontal drags slide the
 * strip layer between rows, and vertical drags shift the row's Origin.Y. On release, the strip
 * snaps to the nearest row and column, or to the closest package for a tap. Each LateUpdate
 * recomputes row and column from the scroll, scales and fades rows and items by their distance
 * from centre, and switches the current package when the column changes. CheckPositions runs the
 * snap animations and rebuilds the panel only when the package differs.
 */
using JalbeVia.Data;
using JalbeVia.Structures;
using FensaLia.Darza.Networking;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using FensaLia.Data;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using System.Collections.Generic;
using WelleMex.Packets;
using WelleMex.Packets.Game;
using System.Linq;
using WelleMex.Packets.Game.GameServer;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI.Menus.Packages;

namespace FensaLia.Darza.Game.UI.Menus.GamePackages
{
    public class PackagesMenu : SpriteNode
    {
        private GameObjectLayer _objLayer;
        private GmCreateResp _createResp;

        /// <summary>
        /// Rows of package nodes; PopulatePackages only ever fills row 0, which lines up with
        /// _rows[0].
        /// </summary>
        private readonly List<List<OldPackageNode>> _characters = new List<List<OldPackageNode>>();
        /// <summary>
        /// Indexes into Player.Packages, not product ids; prevPackage lets CheckPositions skip
        /// rebuilding the panel when nothing changed.
        /// </summary>
        int prevPackage = -1;
        int currentPackage = 0;
        private int currentPackageId = 0;
        private readonly List<Node> _rows = new List<Node>();
        private List<OldPackageNode> packages;
        /// <summary>
        /// -1 means no finger is being tracked.
        /// </summary>
        int _touchId = -1;

        PackageItems currentPackageItems;
        BuyPlatinumDisplay _buyPlatinumLabel;

        enum ScrollDirection
        {
            None,
            Vertical,
            Horizontal
        }

        public PackagesMenu(Vector2 size, Action recreateSelf) : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Square)
        {
            // Adds 4 to both the width and the height.
            Size = size + new Vector2(4f);
            SampleState = SampleStates.Point;
            Color = Color.Black * 0.7f;

            Touchable = true;
            _recreateSelf = recreateSelf;

            packages = new();
            // Registered here in the constructor and removed in OnRemoveFromScene.
            Client.AddHandler(GmPacketType.GmCreateResp, HandleCreateResp);
            PopulatePackages();

            LabelNode closeButton = new();
            closeButton.SampleState = SampleStates.Point;
            closeButton.Font = GameFont.Jaunt;
            closeButton.ScaleTo(size.Y * 0.07f);
            closeButton.Origin = new Vector2(0.5f, 0f);
            closeButton.ParentAnchor = new Vector2(0.85f, 0.04f);
            closeButton.Touchable = true;
            closeButton.TouchColorShift = true;
            // c is true only when the touch ended inside the label, so the menu closes only then.
            closeButton.OnTouchEnd = (n, t, c) => { if (c) { RemoveFromParent(); } };
            closeButton.Text = "Close";
            AddChild(closeButton);

            _buyPlatinumLabel = new BuyPlatinumDisplay(size.Y * 0.066f);
            _buyPlatinumLabel.Origin = new Vector2(0.5f, 0f);
            _buyPlatinumLabel.ParentAnchor = new Vector2(0.5f, 0.04f);
            _buyPlatinumLabel.UpdateDisplay(Player.MyPlatinum.ToString());
            AddChild(_buyPlatinumLabel);



            // start at the last package
            if (_characters.Count > 0)
            {
                // Starts on the last package of row 0, with a slower 0.75 s vertical snap.
                OldPackageNode node = _characters[0][_characters[0].Count - 1];
                _row = node.Row;
                _column = node.Column;
                SetPackage(node.Index);
                CheckPositions(0.75f);
            }
        }
        public override void OnDamage()
        {
            RemoveFromParent();
            base.OnDamage();
        }

        protected override void OnAddToScene(Scene scene)
        {
            base.OnAddToScene(scene);
            // Increments here and decrements on removal, so the scene's menu count stays balanced.
            scene.MenuCount++;
        }

        protected override void OnRemoveFromScene(Scene scene)
        {
            base.OnRemoveFromScene(scene);
            Client.RemoveHandler(GmPacketType.GmCreateResp, HandleCreateResp);
            scene.MenuCount--;
        }

        private bool HandleCreateResp(GmPacket packet)
        {
            // Keeps only the latest create response.
            _createResp = (GmCreateResp)packet;
            return false;
        }

        private void PopulatePackages()
        {
            _objLayer = new GameObjectLayer();
            _objLayer.ParentAnchor = new Vector2(0.15f, 0.4f);
            AddChild(_objLayer);
            // i is kept as the index even when purchased packages are skipped, so node.Index still
            // points into Player.Packages.
            for (int i = 0; i < Player.Packages.Length; i++)
            {
                PackageProduct product = Player.Packages[i];
                if (Player.PurchasedPackages.Contains(product.Id)) continue;
                if (_rows.Count == 0)
                {
                    Node row = new Node();
                    row.Origin = new Vector2(0.5f, 0f);
                    // Rows are spaced 0.4 × Size.Y apart on X; the only row sits at 0.
                    row.Position.X = Size.Y * 0.4f * _characters.Count;
                    _objLayer.AddChild(row);
                    _rows.Add(row);
                }

                if(_characters.Count == 0)
                {
                    List<OldPackageNode> chars = new();
                    _characters.Add(chars);
                }
                // The new package's column is the count of packages already in row 0.
                _characters[0].Add(CreatePackageDisplay(i, product.Id, _rows[0], 0, _characters[0].Count));
            }
        }

        private OldPackageNode CreatePackageDisplay(int index, int id, Node parent, int row, int column)
        {
            float spacingY = Size.Y * 0.2f;
            // 5:3 ratio
            Vector2 scale = new Vector2(1600, 900) / 7.5f * GameUI.GetUiScale(Size.Y).X;

            GameTexture texture = TextureManager.Packages[Player.Packages[index].Thumbnail];

            OldPackageNode node = new OldPackageNode(index, id, texture, scale, row, column, parent);
            // Items stack downward 0.2 × Size.Y apart, e.g. Size.Y 500 gives y 0, 100, 200.
            node.Sprite.Position = new Vector3(0f, column * spacingY * 1f, 0f);
            // The row's height becomes the last item's Y, (n−1) × spacing; vertical scrolling and
            // the row scale math use it as the full scroll length.
            parent.Size.Y = node.Sprite.Position.Y;
            packages.Add(node);
            return node;
        }

        private void SetPackage(int id)
        {
            prevPackage = currentPackage;
            currentPackage = id;
        }
        public override void TouchBegan(TouchLocation touch)
        {
            base.TouchBegan(touch);
            // A second finger is ignored. Running snap actions are stopped so the drag starts from
            // where the strip currently is.
            if (_touchId != -1) return;
            if (_rows.Count == 0) return;
            _touchId = touch.Id;
            _last = touch.Position;
            _objLayer.RemoveAllActions();
            _rows[_row].RemoveAllActions();
        }

        public override void TouchMoved(TouchLocation touch)
        {
            base.TouchMoved(touch);
            if (_touchId != touch.Id) return;
            // The axis is fixed once per gesture, after movement passes 0.5% of Size.Y (3 px at
            // Size.Y 600). _last is not advanced here, so that distance is measured from the touch
            // start.
            if (_scrollDir == ScrollDirection.None)
            {
                Vector2 pos = touch.Position - _last;
                if (pos.Length() > Size.Y * 0.005f)
                {
                    _scrollDir = Math.Abs(pos.X) > Math.Abs(pos.Y) ? ScrollDirection.Horizontal : ScrollDirection.Vertical;
                }
                return;
            }

            if (_scrollDir == ScrollDirection.Horizontal)
            {
                _objLayer.Position.X += touch.Position.X - _last.X;
                _last = touch.Position;
                // Clamped between −0.4 × Size.Y × (rows−1) and 0; with one row the layer stays at
                // 0.
                _objLayer.Position.X = Math.Max(-Size.Y * 0.4f * (_rows.Count - 1), Math.Min(0f, _objLayer.Position.X));
            }
            else
            {
                Node rowNode = _rows[_row];
                List<OldPackageNode> items = _characters[_row];
                if (items.Count <= 1) return; // avoid divide by zero

                // Origin.Y is a fraction of the row height. It is turned into a pixel offset,
                // moved by the drag, clamped to [−0.2 × Size.Y × (n−1), 0] and turned back. E.g. 5
                // items at Size.Y 500 give height 400, clamp [−400, 0] and Origin.Y in [0, 1].
                float centerY = -rowNode.Origin.Y * rowNode.Size.Y;
                centerY += touch.Position.Y - _last.Y;
                _last = touch.Position;

                centerY = Math.Max(-Size.Y * 0.2f * (items.Count - 1), Math.Min(0f, centerY));
                rowNode.Origin.Y = -centerY / rowNode.Size.Y; 
            }
        }

        public override void TouchEnded(TouchLocation touch, bool contains)
        {
            base.TouchEnded(touch, contains);
            if (_touchId != touch.Id) return;
            _touchId = -1;
            // No axis means the gesture was a tap, which picks the closest package. A drag instead
            // derives row and column from the scroll. Both then snap.
            if (_scrollDir == ScrollDirection.None)
            {
                OldPackageNode node = GetClosest(touch);
                SetPackage(node.Index);
                _row = node.Row;
                _column = node.Column;
            }
            else
            {
                CalcRowColumn();
            }
            CheckPositions();
        }

        /// <summary>
        /// _lastRow and _lastColumn hold the pair UpdateText last acted on, to detect changes.
        /// </summary>
        int _row, _column, _lastRow, _lastColumn;
        Vector2 _last;

        ScrollDirection _scrollDir;
        private Action _recreateSelf;

        /// <summary> This method checks to see if the character at specific row and column are at right position </summary>
        private void CheckPositions(float time = 0.3f)
        {
            // The horizontal snap always takes 0.3 s; time only applies to the vertical snap.
            // Origin.Y = column/(n−1) centres the column, e.g. column 2 of 5 gives 0.5.
            _objLayer.RunAction(NodeAction.MoveXTo(-_row * Size.Y * 0.4f, StepModifier.EaseOut, 0.3f));
            int totalCharacters = _characters[_row].Count;
            if (totalCharacters > 1)
            {
                _rows[_row].RunAction(NodeAction.MoveOriginYTo((float)_column / (totalCharacters - 1), StepModifier.EaseOut, time));
            }

            // Resetting the axis here lets the next gesture choose again.
            _scrollDir = ScrollDirection.None;

            // The panel is rebuilt only when the package changed or no panel exists yet.
            if (prevPackage == currentPackage && currentPackageItems != null) return;

            currentPackageItems?.RemoveFromParent();

            PackageProduct package = Player.Packages[currentPackage];
            GameTexture image = TextureManager.Packages[package.Thumbnail + "_Banner"];
            PackageItems items = new PackageItems(package.Id, _recreateSelf, image, package.Items, package.Gold, package.Cost);
            items.Scale = GameUI.GetUiScale(Size.Y) * 1.4f;
            items.ParentAnchor = new Vector2(0.925f, 0.5f);
            items.Origin = new Vector2(0.5f, 0.5f);
            // Anchored at 92.5% of the width, then shifted left by half its scaled width.
            items.Position.X -= items.ScaledSize.X / 2f;
            AddChild(items);
            float scale = items.Scale.X;
            // Pops in from zero to 0.25 over full scale in 0.3 s, then settles back in 0.2 s.
            items.Scale = Vector3.Zero;
            items.RunAction(NodeAction.Sequence(
                NodeAction.ScaleTo(scale + 0.25f, StepModifier.EaseOut, 0.3f),
                NodeAction.ScaleTo(scale, StepModifier.EaseIn, 0.2f)
                ));

            // put in variable
            currentPackageItems = items;
        }

        private OldPackageNode GetClosest(TouchLocation touch)
        {
            OldPackageNode closest = null;
            // Starting at 999999 means the first item checked always becomes the closest.
            float closestDistance = 999999f;
            // Since touch is in screen coordinates we must convert to world space object coordinates
            Vector2 newPos = (touch.Position - (Size) * _objLayer.ParentAnchor);
            foreach (List<OldPackageNode> items in _characters)
            {
                foreach (OldPackageNode node in items)
                {
                    Vector3 dest = (node.Sprite.Position * node.Sprite.Parent.Scale) + new Vector3(_objLayer.Position.X + node.Sprite.Parent.Position.X, -(node.Sprite.Parent.Origin.Y) * node.Sprite.Parent.Size.Y * node.Sprite.Parent.Scale.Y, 0f);
                    float distance = Vector2.Distance(new Vector2(dest.X, dest.Y), newPos);

                    if (distance < closestDistance)
                    {
                        closestDistance = distance;
                        closest = node;
                    }
                }
            }
            return closest;
        }

        private void CalcRowColumn()
        {
            if (_characters.Count == 0) return;
            // Rounds to the nearest row by adding half a step (0.2) before dividing by 0.4 ×
            // Size.Y, then clamps. E.g. Size.Y 500 and X −250 give (250 + 100) / 200 = 1.75, so
            // row 1.
            _row = Math.Min(_rows.Count - 1, Math.Max(0, (int)((-_objLayer.Position.X + Size.Y * 0.2f) / (Size.Y * 0.4f))));
            Node rowNode = _rows[_row];
            List<OldPackageNode> items = _characters[_row];
            // Same rounding with the 0.2 item spacing and a 0.1 half step, both scaled like the row,
            // and the column is clamped to the row's items.
            _column = Math.Min(items.Count - 1, Math.Max(0, (int)(((rowNode.Origin.Y * rowNode.Size.Y * rowNode.Scale.Y) + Size.Y * 0.1f * rowNode.Scale.Y) / (Size.Y * 0.2f * rowNode.Scale.Y))));
        }

        public override void Update(ClientTime time)
        {
            base.Update(time);
            // Refreshed each frame with thousands separators, replacing the plain number set in
            // the constructor.
            _buyPlatinumLabel?.UpdateDisplay(Player.MyPlatinum.ToString("n0"));
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
            // we need to calculate the current row... we can only calculate the demanded column once the row is processed
            CalcRowColumn();
            for (int i = 0; i < _rows.Count; i++)
            {
                Node rowNode = _rows[i];
                float centerX = rowNode.Position.X + _objLayer.Position.X;
                float minRowScale = 0.8f, maxRowScale = 1.15f;
                // t = clamp(1.1 − |x| / (0.3 × Size.Y) × 1.1, 0, 1) maps to scale 0.8–1.15 and
                // alpha 0.5–1. At Size.Y 500, x 0 gives 1.15 and alpha 1, and x 150 gives 0.8 and
                // 0.5.
                float rowScale = minRowScale + (Math.Max(0f, Math.Min(1f, 1.1f - Math.Abs(centerX) / (Size.Y * 0.3f) * 1.1f))) * (maxRowScale - minRowScale);
                rowNode.Alpha = 0.5f + Math.Max(0f, Math.Min(1f, 1.1f - Math.Abs(centerX) / (Size.Y * 0.3f) * 1.1f)) * 0.5f;
                rowNode.Scale = new Vector3(rowScale, rowScale, rowScale);

                List<OldPackageNode> items = _characters[i];
                for (int j = 0; j < items.Count; j++)
                {
                    OldPackageNode item = items[j];
                    float centerY = rowNode.Origin.Y;
                    // The reference point moves 0.05 of the row height per item away from index 1.
                    // Items shrink from 1.3 to 0.65 and fade to 0.5 alpha over 0.15 × Size.Y of
                    // distance from it.
                    centerY -= 0.05f * (j - 1);
                    float distanceY = Math.Abs(item.Sprite.Position.Y - (centerY * rowNode.Size.Y * rowNode.Scale.Y));
                    float minScale = 0.65f, maxScale = 1.3f;
                    float itemScale = minScale + (Math.Max(0f, Math.Min(1f, 1f - distanceY / (Size.Y * 0.15f)))) * (maxScale - minScale);
                    item.Sprite.Alpha = 0.5f + Math.Max(0f, Math.Min(1f, 1f - distanceY / (Size.Y * 0.15f))) * 0.5f;
                    item.Sprite.Scale = new Vector3(itemScale, itemScale, itemScale);
                }
            }

            // Must run after CalcRowColumn so the change check sees this frame's row and column.
            UpdateText();
        }

        /// <summary>
        /// Only changes the current package; the panel is rebuilt on the next CheckPositions, which
        /// runs when a touch ends.
        /// </summary>
        private void UpdateText()
        {
            if (_lastColumn != _column || _lastRow != _row)
            {
                _lastRow = _row;
                _lastColumn = _column;
                SetPackage(_characters[_row][_column].Index);
            }
        }
    }
}
