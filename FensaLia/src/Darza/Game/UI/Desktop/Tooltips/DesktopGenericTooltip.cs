/*
 * Wraps any string in a gray tooltip. Init gives the window a 300-unit width and adds two
 * bottom-left layers. The constructor then places the string as one wrapped white label using
 * AddLabel. Tooltips compare equal by the string's hash code.
 */
using FensaLia.Darza.Game.Objects;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI.Desktop.Tooltips
{
    public class DesktopGenericTooltip : DesktopTooltip<string>
    {
        private static float ContentSpacing => 4f;
        private static float ContentScale => 18f;

        private static float OffsetX => 5f;

        

        GameObjectLayer _gol;
        GameObjectLayer _golCentered;

        LabelNode _label;

        public DesktopGenericTooltip(string value) : base(value)
        {
            // Init creates _golCentered, which the AddLabel call below writes into, so it has to
            // run first.
            Init();
            _label = AddLabel(value, Color.White, 1f, 0f);
        }

        private void Init()
        {
            SetWindowColor(UIColors.AccentGray);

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
        /// Wraps the text at _window.Size.X minus 33, so 267 for a 300-wide window. The Y position
        /// is the previous element's Y minus its scaled height minus offset minus 6. For example,
        /// -12 - 24 - 0 - 6 = -42.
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

        protected override int GetHash(string value)
        {
            // Equal strings give equal hash codes, so the same text produces the same _hash.
            return value.GetHashCode();
        }

        public override bool ValueEquals(object other)
        {
            // Non-string values return false without hashing.
            if (other is string)
                return other.GetHashCode() == _hash;
            else
                return false;
        }
    }
}
