/*
 * Shows a fixed tooltip that explains titles. Init colours the window, seeds a 300-wide size and
 * adds two layers, and the constructor then places one wrapped paragraph with AddLabel on the text
 * layer. The DesktopTitlesObject given to the constructor carries no data. It is only hashed here,
 * with the default object hash, because it does not override GetHashCode. Layout is measured from
 * _lastElement and Size in the DesktopTooltip base.
 */
using FensaLia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.UI.Attainments.TooltipObjects;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace FensaLia.Darza.Game.UI.Desktop.Tooltips
{
    /// <summary>
    /// Because it has no fields and no GetHashCode override, two separate instances generally hash
    /// differently.
    /// </summary>
    public class DesktopTitlesObject // we can pass whatever we want through there. Helps to get extra stuff on the fly when making the tooltip window.
    {
        public DesktopTitlesObject()
        {
        }
    }

    public class DesktopTitlesTooltip : DesktopTooltip<DesktopTitlesObject>
    {
        /// <summary>
        /// Text labels go to _golCentered and sprite rows to _gol.
        /// </summary>
        private GameObjectLayer _gol, _golCentered;
        private LabelNode _title, _description, _test;
        /// <summary>
        /// ContentSpacing 4 gives a 6-unit text gap, ContentScale 18 is the base text size, and
        /// OffsetX 5 multiplies Size.Y for the left edge.
        /// </summary>
        private static float ContentSpacing => 4f;
        private static float ContentScale => 18;
        private static float OffsetX => 5f;

        private bool _firstLabel = true;
        public DesktopTitlesTooltip(DesktopTitlesObject value) : base(value)
        {
            // Init must come first, because AddLabel adds to _golCentered.
            Init();
            // Passes the default scale and offset explicitly, so the text size is 18 and the gap
            // is 6.
            _description = AddLabel("Titles are a way to showcase your achievements and express yourself. They can be earned through completing Attainments, buying Packages, or for Gold.", Color.White, 1, 0);
        }

        private void Init()
        {
            SetWindowColor(UIColors.AccentGray);
            // Seeds the size with a node 300 wide and 0 tall before the paragraph is added.
            ProcessSize(new Node { Size = new Vector2(300, 0)});
            
            _gol = new GameObjectLayer();
            _gol.ParentAnchor = new Vector2(0f, 1f);
            _gol.Origin = new Vector2(0f, 1f);
            
            AddChild(_gol);
            _golCentered = new GameObjectLayer();
            _golCentered.ParentAnchor = new Vector2(0, 1);
            _golCentered.Position.X = 0;
            AddChild(_golCentered);

        }

        private LabelNode AddLabel(string text, Color color, float scale = 1f, float offset = 0)
        {
            var nodeLabel = new LabelNode();

            nodeLabel.Font = GameFont.Jaunt;
            nodeLabel.Bold = true;
            nodeLabel.ScaleTo(ContentScale * scale);
            nodeLabel.ParentAnchor = new Vector2(0f, 1f);
            nodeLabel.Origin = new Vector2(0f, 1f);

            nodeLabel.Color = color;
            // A 300-wide window gives a wrap width of 267.
            nodeLabel.ScaledParagraphWidth = _window.Size.X - 33f;
            nodeLabel.Text = text;

            float offsetX = Size.Y * OffsetX;
            // Counts down from the previous element: a previous element at Y 0 that is 20 tall,
            // with offset 0, gives -26.
            float offsetY = _lastElement.Position.Y - _lastElement.ScaledSize.Y - offset - ContentSpacing * 1.5f;

            // Both branches give the same anchor, origin and position; only the first call clears
            // _firstLabel.
            if (_firstLabel)
            {
                nodeLabel.ParentAnchor = new Vector2(0, 1);
                nodeLabel.Origin = new Vector2(0, 1);
                offsetY -= 0f;
                _firstLabel = false;
                nodeLabel.Position = new Vector3(offsetX, offsetY, 0f);
            }
            else
            {
                nodeLabel.Position = new Vector3(offsetX, offsetY, 0f);
            }

            _golCentered.AddChild(nodeLabel);
            ProcessSize(nodeLabel);

            return nodeLabel;
        }

        private void AddLabelWithSprite(Sprite s, string text, Color color, float offset = 0)
        {
            float offsetX = Size.Y * OffsetX;
            // The offset is multiplied by 1.5 and the spacing is not, so offset 10 leaves a gap of
            // 19.
            float offsetY = _lastElement.Position.Y - _lastElement.ScaledSize.Y - ContentSpacing - offset * 1.5f;

            ItemObject item = new ItemObject();
            item.SetSprite(s, false);
            item.AlphaOutline = true;
            item.ParentAnchor = new Vector2(0, 1);
            item.Origin = new Vector2(0, 1);
            item.ScaleAspectHeight(22);
            // Lifts the 22-high sprite by three ExactScale.Y above offsetY.
            item.Position = new Vector3(offsetX, offsetY + (item.ExactScale.Y * 3), 0);
            _gol.AddChild(item);
            ProcessSize(item);

            LabelNode nodeLabel = new LabelNode();
            nodeLabel.Font = GameFont.Jaunt;
            nodeLabel.Bold = true;
            nodeLabel.ScaleTo(ContentScale);
            nodeLabel.ParentAnchor = new Vector2(0f, 1f);
            nodeLabel.Origin = new Vector2(0f, 1f);

            nodeLabel.Color = color;
            nodeLabel.Text = text;
            // Puts the text 5 units past the sprite's width, one ExactScale.Y below offsetY.
            nodeLabel.Position = item.Position + new Vector3(item.ScaledSize.X + 5, -item.ExactScale.Y * 4, 0);
            _gol.AddChild(nodeLabel);

            ProcessSize(nodeLabel);

        }

        protected override int GetHash(DesktopTitlesObject value)
        {
            // The default object hash, since DesktopTitlesObject does not override GetHashCode.
            return value.GetHashCode();
        }

        /// <summary>
        /// Only DesktopTitlesObject values pass, and a match rests on the hash code alone.
        /// </summary>
        public override bool ValueEquals(object other)
        {
            if (!(other is DesktopTitlesObject))
                return false;

            // A different DesktopTitlesObject instance passes only if its default hash equals
            // _hash.
            return other.GetHashCode() == _hash;
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
        }
    }
}
