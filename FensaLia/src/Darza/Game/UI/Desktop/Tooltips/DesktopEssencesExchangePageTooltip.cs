/*
 * Builds a fixed-text help tooltip for the essence exchange page. The constructor calls Init to
 * tint the window, pass a 300-wide empty node through ProcessSize and create two layers anchored
 * bottom-left. It then adds a single wrapped description label. AddLabel stacks each label below
 * _lastElement, and AddLabelWithSprite puts an icon with a caption into the other layer. Two
 * tooltips count as equal when their hash codes match.
 */
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.UI.Attainments.TooltipObjects;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI.Desktop.Tooltips
{
    public class DesktopEssencesExchangePageTooltip : DesktopTooltip<DesktopEssencesExchangePageObject>
    {
        private static float ContentSpacing => 4f;
        private static float ContentScale => 18f;

        private static float OffsetX => 5f;

        

        GameObjectLayer _gol;
        GameObjectLayer _golCentered;

        LabelNode _title;
        LabelNode _description;
        LabelNode _test;

        public DesktopEssencesExchangePageTooltip(DesktopEssencesExchangePageObject value) : base(value)
        {
            // Init has to run first: AddLabel adds into _golCentered, which stays null until Init
            // creates it.
            Init();
            _description = AddLabel("Exchanging an essence for one of its Unique items is as easy as collecting the specified amount and clicking the item you want.\n\nEssence prices that are <c#0xee3636>red<c/> indicate you do not have enough of that essence type to exchange for the item.", Color.White, 1f, 0f);
        }

        private void Init()
        {
            SetWindowColor(UIColors.AccentGray);

            // A node 300 wide and 0 high goes through ProcessSize before any label, so AddLabel
            // reads _window.Size.X only after this call. For example, a 300-wide window gives a
            // wrap width of 267.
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
        /// Stacks a label one gap below the previous element. With _lastElement at Y -10, scaled
        /// height 40 and offset 0, h = -10 - 40 - 0 - 6 = -56. Y values fall further below the
        /// bottom-left anchor with each label, and scale multiplies the base size of 18.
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

            // The X offset is the tooltip's current Size.Y times 5, read before this label is
            // processed.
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

            _golCentered.AddChild(ln);

            ProcessSize(ln);
            return ln;
        }

        /// <summary>
        /// Sizes the icon to height 22 and places the caption beside it, right by the icon width
        /// plus 5. Unlike AddLabel, the gap here is ContentSpacing plus offset times 1.5, and the
        /// caption has no wrap width.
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

        protected override int GetHash(DesktopEssencesExchangePageObject value)
        {
            return value.GetHashCode();
        }

        public override bool ValueEquals(object other)
        {
            if (!(other is DesktopEssencesExchangePageObject))
                return false;

            // Any page object whose GetHashCode equals the stored _hash counts as this tooltip's
            // value. Every other type gives false.
            return other.GetHashCode() == _hash;
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
        }
    }
}
