/*
 * Shows a fixed explanation of how essences work when the essences menu is hovered.
 * DesktopEssencesMenuObject is an empty marker type that serves as the tooltip's value. The
 * constructor runs Init, which sets the gray window, a 300-unit width and two bottom-left layers.
 * It then adds one long description through AddLabel, which wraps the text and places it beneath
 * _lastElement. AddLabelWithSprite lays out an icon with a caption, and equality rests on hash
 * codes.
 */
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.UI.Attainments.TooltipObjects;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI.Desktop.Tooltips
{
    /// <summary>
    /// The class has no members, so it keeps object's reference-based GetHashCode. GetHash and
    /// ValueEquals therefore match the same instance, barring hash collisions.
    /// </summary>
    public class DesktopEssencesMenuObject
    {
    }

    public class DesktopEssencesMenuTooltip : DesktopTooltip<DesktopEssencesMenuObject>
    {
        private static float ContentSpacing => 4f;
        private static float ContentScale => 18f;

        private static float OffsetX => 5f;

        

        GameObjectLayer _gol;
        GameObjectLayer _golCentered;

        LabelNode _title;
        LabelNode _description;
        LabelNode _test;

        public DesktopEssencesMenuTooltip(DesktopEssencesMenuObject value) : base(value)
        {
            // Init must come before AddLabel, because AddLabel needs _golCentered and the width
            // set there.
            Init();
            _description = AddLabel("Essences serve as a [c#0xffff77]pity timer[c/], ensuring a chance for untiered items.\n\nBy defeating enemies that Astake has uncovered the essence for, you unlock it. Start collecting that specific essence to have a chance to obtain it on boss death.\n\nYou can collect up to 3 different essences simultaneously. Once you accumulate the required amount of essence for a specific item, you can exchange the essence for it.\n\n[c#ff7777]Note: Exchanging essence for an item will consume all collected essence, even if the item costs less than the total amount of that essence you have gathered.[c/]", Color.White, 1f, 0f);
        }

        private void Init()
        {
            SetWindowColor(UIColors.AccentGray);

            // Because the zero-height node has width 300, the wrap width computed later is
            // _window.Size.X minus 33. With a 300-wide window, that is 267.
            ProcessSize(new Node
            {
                Size = new Vector2(300, 0)
            });

            _gol = new GameObjectLayer
            {
                ParentAnchor = new Vector2(0, 1),
                Origin = new Vector2(0, 1)
            };
            AddChild(_gol);

            _golCentered = new GameObjectLayer
            {
                ParentAnchor = new Vector2(0, 1),
                Position =
                {
                    X = 0,
                }
            };
            AddChild(_golCentered);
        }

        bool _firstLabel = true;

        /// <summary>
        /// The label's Y is computed from the bottom edge of the last element: its Y minus its
        /// scaled height minus offset minus 6. For example, a previous element at -20 with height
        /// 30 puts this label at -56 when offset is 0.
        /// </summary>
        private LabelNode AddLabel(string text, Color color, float scale = 1f, float offset = 0f)
        {
            LabelNode ln = new LabelNode();
            ln.Font = GameFont.Jaunt;
            ln.Bold = true;
            ln.ScaleTo(ContentScale * scale);
            ln.ParentAnchor = new Vector2(0, 1);
            ln.Origin = new Vector2(0, 1);
            ln.Color = color;
            ln.ScaledParagraphWidth = _window.Size.X - 33;
            ln.Text = text;

            // The horizontal offset is Size.Y times 5, taken before ProcessSize sees this label.
            float ofs = Size.Y * OffsetX;
            float h = _lastElement.Position.Y - _lastElement.ScaledSize.Y - offset - ContentSpacing * 1.5f;

            if (_firstLabel)
            {
                ln.ParentAnchor = new Vector2(0f, 1f);
                ln.Origin = new Vector2(0f, 1f);
                h -= 0f;
                _firstLabel = false;
                ln.Position = new Vector3(ofs, h, 0);
            }
            else
            {
                ln.Position = new Vector3(ofs, h, 0);
            }

            // Text labels go into _golCentered, and icon rows from AddLabelWithSprite go into
            // _gol.
            _golCentered.AddChild(ln);

            ProcessSize(ln);
            return ln;
        }

        /// <summary>
        /// The icon is scaled to height 22, then nudged up by three times its ExactScale.Y. The
        /// caption starts 5 units past the icon's right edge and four ExactScale.Y units lower.
        /// Both nodes pass through ProcessSize.
        /// </summary>
        private void AddLabelWithSprite(Sprite s, string text, Color color, float offset = 0f)
        {
            float ofs = Size.Y * OffsetX;
            float h = _lastElement.Position.Y - _lastElement.ScaledSize.Y - ContentSpacing - offset * 1.5f;

            ItemObject io = new ItemObject();
            io.SetSprite(s);
            io.AlphaOutline = true;
            io.ParentAnchor = new Vector2(0, 1);
            io.Origin = new Vector2(0, 1);
            io.ScaleAspectHeight(22);
            io.Position = new Vector3(ofs, h + io.ExactScale.Y * 3, 0);

            _gol.AddChild(io);
            ProcessSize(io);

            LabelNode ln = new LabelNode();
            ln.Font = GameFont.Jaunt;
            ln.Bold = true;
            ln.ScaleTo(ContentScale);
            ln.ParentAnchor = new Vector2(0, 1);
            ln.Origin = new Vector2(0, 1);
            ln.Color = color;
            ln.Text = text;

            ln.Position = io.Position + new Vector3(io.ScaledSize.X + 5, -io.ExactScale.Y * 4, 0);
            _gol.AddChild(ln);
            ProcessSize(ln);
        }

        protected override int GetHash(DesktopEssencesMenuObject value)
        {
            return value.GetHashCode();
        }

        public override bool ValueEquals(object other)
        {
            if (!(other is DesktopEssencesMenuObject))
                return false;

            // Equality compares GetHashCode of the candidate with the stored _hash, after a type
            // check that returns false for anything else.
            return other.GetHashCode() == _hash;
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
        }
    }
}
