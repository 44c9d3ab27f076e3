/*
 * Builds a fixed-width tooltip window whose only content is one wrapped paragraph of fixed text.
 * Within this class the IxvatecTestObject is only ever hashed. The constructor runs Init, which
 * colours the window, seeds its size and adds two anchored layers. AddLabel then stacks the
 * paragraph onto the text layer. Each placement is measured from _lastElement and Size in the
 * DesktopTooltip base, and ProcessSize is called with every node once it has been positioned.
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
    /// Has no fields and does not override GetHashCode, so GetHash gets the default reference-based
    /// object hash.
    /// </summary>
    public class IxvatecTestObject // we can pass whatever we want through there. Helps to get extra stuff on the fly when making the tooltip window.
    {
        public IxvatecTestObject()
        {
        }
    }

    /// <summary>
    /// Tooltip that shows a fixed personalization blurb; the IxvatecTestObject it receives adds
    /// nothing to the text.
    /// </summary>
    public class DesktopIxvatecTestTooltip : DesktopTooltip<IxvatecTestObject>
    {
        /// <summary>
        /// _gol receives the sprite rows built by AddLabelWithSprite, and _golCentered receives the
        /// text labels from AddLabel.
        /// </summary>
        private GameObjectLayer _gol, _golCentered;
        private LabelNode _title, _description, _test;
        /// <summary>
        /// ContentSpacing 4 becomes a 6-unit gap in AddLabel (4 * 1.5), and ContentScale 18 is the
        /// text size that AddLabel multiplies by its scale argument.
        /// </summary>
        private static float ContentSpacing => 4f;
        private static float ContentScale => 18;
        /// <summary>
        /// OffsetX is not a distance; it multiplies Size.Y to give each element's left offset.
        /// </summary>
        private static float OffsetX => 5f;

        /// <summary>
        /// Stays true until the first AddLabel call clears it.
        /// </summary>
        private bool _firstLabel = true;
        public DesktopIxvatecTestTooltip(IxvatecTestObject value) : base(value)
        {
            // Init must run first, because AddLabel adds to _golCentered, which is null until Init
            // creates it.
            Init();
            _description = AddLabel("Personalize your experience to make it uniquely yours.\n\n" +
                "Currently, you can set a Title for use in your player card and chat. You can also use Emotes to show everyone what you're in feeling." +
                "\n\nStay tuned for more exciting features coming soon!", Color.White);
        }

        private void Init()
        {
            SetWindowColor(UIColors.AccentGray);
            // Passes ProcessSize a node 300 wide and 0 tall before any content is added.
            ProcessSize(new Node { Size = new Vector2(300, 0)});
            
            _gol = new GameObjectLayer();
            _gol.ParentAnchor = new Vector2(0f, 1f);
            _gol.Origin = new Vector2(0f, 1f);
            
            AddChild(_gol);
            _golCentered = new GameObjectLayer();
            _golCentered.ParentAnchor = new Vector2(0, 1);
            // _golCentered gets the same parent anchor as _gol but no origin, and its X position
            // is pinned at 0.
            _golCentered.Position.X = 0;
            AddChild(_golCentered);

        }

        private LabelNode AddLabel(string text, Color color, float scale = 1f, float offset = 0)
        {
            var nodeLabel = new LabelNode();

            nodeLabel.Font = GameFont.Jaunt;
            nodeLabel.Bold = true;
            // Text size is ContentScale times scale: 18 at the default and 27 at a scale of 1.5.
            nodeLabel.ScaleTo(ContentScale * scale);
            nodeLabel.ParentAnchor = new Vector2(0f, 1f);
            nodeLabel.Origin = new Vector2(0f, 1f);

            nodeLabel.Color = color;
            // Wraps text 33 units narrower than the window, which gives 267 for a 300-wide window.
            nodeLabel.ScaledParagraphWidth = _window.Size.X - 33f;
            nodeLabel.Text = text;

            // Read at call time, so a Size.Y of 2 gives an X offset of 10.
            float offsetX = Size.Y * OffsetX;
            // Places the label past the previous element in negative Y: its position, minus its
            // height, minus the offset, minus 6. For example, a previous element at -10 that is 40
            // tall, with offset 0, gives -56.
            float offsetY = _lastElement.Position.Y - _lastElement.ScaledSize.Y - offset - ContentSpacing * 1.5f;

            // Both branches set the same anchor, origin and position; the first call differs only
            // in clearing _firstLabel.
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
            // Here the gap is 4, and the caller's offset is what gets multiplied by 1.5. An offset
            // of 10 adds 15, so the row starts 19 past the previous element's bottom.
            float offsetY = _lastElement.Position.Y - _lastElement.ScaledSize.Y - ContentSpacing - offset * 1.5f;

            ItemObject item = new ItemObject();
            item.SetSprite(s, false);
            item.AlphaOutline = true;
            item.ParentAnchor = new Vector2(0, 1);
            item.Origin = new Vector2(0, 1);
            item.ScaleAspectHeight(22);
            // The sprite is scaled to 22 high with its aspect kept, then raised by three times its
            // ExactScale.Y above offsetY.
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
            // The label sits 5 units right of the sprite's scaled width and 4 ExactScale.Y lower
            // than the sprite, which ends one ExactScale.Y below offsetY. Unlike AddLabel, no
            // paragraph width is set here.
            nodeLabel.Position = item.Position + new Vector3(item.ScaledSize.X + 5, -item.ExactScale.Y * 4, 0);
            _gol.AddChild(nodeLabel);

            ProcessSize(nodeLabel);

        }

        protected override int GetHash(IxvatecTestObject value)
        {
            return value.GetHashCode();
        }

        /// <summary>
        /// This accepts only the tooltip's own IxvatecTestObject values.
        /// Equality rests only on matching hash codes.
        /// </summary>
        public override bool ValueEquals(object other)
        {
            if (!(other is IxvatecTestObject))
                return false;

            // A separate IxvatecTestObject instance passes only if its default object hash happens
            // to equal _hash.
            return other.GetHashCode() == _hash;
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
        }
    }
}
