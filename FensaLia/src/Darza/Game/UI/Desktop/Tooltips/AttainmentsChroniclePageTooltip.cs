/*
 * Shows a gray desktop tooltip holding one white paragraph, keyed to an empty marker object. Init
 * sets the window color, passes a 300-wide node through ProcessSize, and adds two layers anchored
 * at (0,1). AddLabel stacks wrapped text under the last element in the centered layer.
 * AddLabelWithSprite places an icon with a label beside it in the other layer. Equality compares
 * the marker's hash code with the stored _hash.
 */
using FensaLia.Darza.Game.Objects;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using DesktopTooltips = FensaLia.Graphics.Data;
using FensaLia.Graphics;
using FensaLia.Data;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI.Attainments;
using FensaLia.Darza.Game.UI.Attainments.TooltipObjects;

namespace FensaLia.Darza.Game.UI.Desktop.Tooltips
{
    /// <summary>
    /// Carries no data; the tooltip can tell instances apart only by their default hash code.
    /// </summary>
    public class AttainmentsChroniclePageObject
    {
        public AttainmentsChroniclePageObject()
        {
        }
    }
    public class AttainmentsChroniclePageTooltip : DesktopTooltip<AttainmentsChroniclePageObject>
    {
        GameObjectLayer _gol;
        GameObjectLayer _golCentered;
        LabelNode _title;
        LabelNode _description;
        LabelNode _test;
        bool _firstLabel = true;
        private static float ContentSpacing => 4f;
        private static float ContentScale => 18f;
        private static float OffsetX => 5f;
        /// <summary>
        /// Init runs first so that _golCentered and the window setup exist before AddLabel adds
        /// text.
        /// </summary>
        public AttainmentsChroniclePageTooltip(AttainmentsChroniclePageObject value) : base(value)
        {
            Init();
            _description = AddLabel("chronicle blah blah edit this later", Color.White);
        }
        void Init()
        {
            SetWindowColor(UIColors.AccentGray);
            var n = new Node() { Size = new Vector2(300f, 0f) };
            ProcessSize(n);
            _gol = new GameObjectLayer();
            // Anchor and origin are both (0,1), so the layer's own corner sits on the matching
            // corner of the tooltip; the labels use the same pair.
            _gol.ParentAnchor = Vector2.UnitY;
            _gol.Origin = Vector2.UnitY;

            AddChild(_gol);

            _golCentered = new GameObjectLayer();
            _golCentered.ParentAnchor = Vector2.UnitY;
            _golCentered.Position.X = 0f;
            AddChild(_golCentered);
        }
        /// <summary>
        /// Places the label at the last element's Y, minus its scaled height, minus offset, minus
        /// 1.5×ContentSpacing (6). For example, a last element at y -10 with height 20 and offset 0
        /// gives -36. Text wraps at the window width minus 33. ProcessSize runs last so the next
        /// call stacks below this label.
        /// </summary>
        LabelNode AddLabel(string text, Color color, float scale = 1f, float offset = 0f)
        {
            var l = new LabelNode();
            l.Font = GameFont.Jaunt;
            l.Bold = true;
            l.ScaleTo(ContentScale * scale);
            l.ParentAnchor = Vector2.UnitY;
            l.Origin = Vector2.UnitY;
            l.Color = color;
            l.ScaledParagraphWidth = _window.Size.X - (16f * 2f) - 1f;
            l.Text = text;
            var x = Size.Y * OffsetX;
            var y = _lastElement.Position.Y - _lastElement.ScaledSize.Y - offset - (ContentSpacing * 1.5f);
            if (_firstLabel)
            {
                l.ParentAnchor = Vector2.UnitY;
                l.Origin = Vector2.UnitY;
                y -= 0f;
                _firstLabel = false;
                l.Position = new Vector3(x, y, 0f);
            }
            else
            {
                l.Position = new Vector3(x, y, 0f);
            }
            _golCentered.AddChild(l);
            ProcessSize(l);
            return l;
        }

        /// <summary>
        /// The icon is scaled to height 22 and raised by 3× its Y scale. The label is placed 5
        /// units to its right and lowered by 4× that scale. The spacing here uses ContentSpacing
        /// once plus 1.5×offset. Both nodes go into _gol and through ProcessSize.
        /// </summary>
        void AddLabelWithSprite(Sprite s, string text, Color color, float offset = 0f)
        {

            var x = Size.Y * OffsetX;

            var y = _lastElement.Position.Y - _lastElement.ScaledSize.Y - ContentSpacing - offset * 1.5f;

            var i = new ItemObject();
            i.SetSprite(s);
            i.AlphaOutline = true;
            i.ParentAnchor = Vector2.UnitY;
            i.Origin = Vector2.UnitY;
            i.ScaleAspectHeight(22f);
            i.Position = new Vector3(x, y + i.ExactScale.Y * 3f, 0f);
            _gol.AddChild(i);

            ProcessSize(i);

            var l = new LabelNode();
            l.Font = GameFont.Jaunt;
            l.Bold = true;
            l.ScaleTo(ContentScale);
            l.ParentAnchor = Vector2.UnitY;
            l.Origin = Vector2.UnitY;
            l.Color = color;
            l.Text = text;
            l.Position = i.Position + new Vector3(i.ScaledSize.X + 5f, -i.ExactScale.Y * 4f, 0f);
            _gol.AddChild(l);

            ProcessSize(l);
        }

        protected override int GetHash(AttainmentsChroniclePageObject value)
        {
            return value.GetHashCode();
        }

        /// <summary>
        /// Anything other than the marker type is unequal. For a marker, the result depends on
        /// whether its GetHashCode matches the hash stored for this tooltip.
        /// </summary>
        public override bool ValueEquals(object other)
        {
            if (!(other is AttainmentsChroniclePageObject casted))
            {
                return false;
            }
            return (other.GetHashCode() == _hash);
        }
        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
        }
    }
}
