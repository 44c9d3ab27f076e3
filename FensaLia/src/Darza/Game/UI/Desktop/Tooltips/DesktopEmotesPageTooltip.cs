/*
 * Builds a fixed help tooltip for the emote page. The constructor runs Init, which sets the window
 * colour, gives the window a starting width and adds two layers; AddLabel then places one wrapped
 * description label. Labels from AddLabel go into _golCentered and are stacked downward from
 * _lastElement, while AddLabelWithSprite puts an icon and its label into _gol. Equality rests on
 * the marker instance's own hash, so passing a different DesktopEmotesPageObject builds a new
 * tooltip.
 */
using FensaLia.Darza.Game.Objects;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI.Desktop.Tooltips
{
    /// <summary>
    /// Empty marker type that only selects this tooltip.
    /// </summary>
    public class DesktopEmotesPageObject
    {
        public DesktopEmotesPageObject()
        {

        }
    }
    /// <summary>
    /// Fixed help text for the emote page.
    /// </summary>
    public class DesktopEmotesPageTooltip : DesktopTooltip<DesktopEmotesPageObject>
    {
        private GameObjectLayer _gol;
        private GameObjectLayer _golCentered;
        private LabelNode _title;
        private LabelNode _description;
        private LabelNode _test;

        private static float ContentSpacing => 4;
        private static float ContentScale => 18;

        private static float OffsetX => 5;

        bool _firstLabel = true;
        /// <summary>
        /// Init has to run first, because AddLabel reads _window.Size for its wrap width and adds
        /// to _golCentered, which Init creates.
        /// </summary>
        public DesktopEmotesPageTooltip(DesktopEmotesPageObject value) : base(value)
        {
            Init();

            // Scale 1 gives an 18-pixel text height (ContentScale * 1), and offset 0 leaves only
            // the 6-pixel gap below the previous element.
            _description = AddLabel("Emotes let you express yourself in a fun and interactive way. You can acquire them in the Shop or find them in Packages at Platino's Shop.\n\nClick a slot to equip or unequip an emote.", Color.White, 1, 0);
        }

        private void Init()
        {
            SetWindowColor(UIColors.AccentGray);

            // Gives the window a 300-pixel width before any label is added, since AddLabel wraps
            // text to the window width.
            ProcessSize(new Node() { Size = new Vector2(300, 0) }, false); //initializes a size so we dont have panel errors
            _gol = new GameObjectLayer();
            _gol.ParentAnchor = new Vector2(0, 1);
            _gol.Origin = new Vector2(0, 1);
            this.AddChild(_gol);

            // Unlike _gol, this layer gets no Origin; it holds the stacked text labels from
            // AddLabel.
            _golCentered = new GameObjectLayer();
            _golCentered.ParentAnchor = new Vector2(0, 1);
            _golCentered.Position.X = 0;

            this.AddChild(_golCentered);
        }

        private LabelNode AddLabel(string text, Color color, float scale = 1, float offset = 0)
        {

            LabelNode count = new LabelNode();
            count.Font = GameFont.Jaunt;
            count.Bold = true;
            count.ScaleTo(ContentScale * scale);
            count.ParentAnchor = new Vector2(0, 1);
            count.Origin = new Vector2(0, 1);
            count.Color = color;
            // Wraps text to the window width less 33 pixels.
            count.ScaledParagraphWidth = _window.Size.X - 33;
            count.Text = text;

            // X is OffsetX times this node's Size.Y at the time of the call, so it depends on the
            // height reached so far rather than on a fixed margin.
            float x = OffsetX * this.Size.Y;

            // Stacks the label below the last added element with a 6-pixel gap (4 * 1.5) plus the
            // caller's offset.
            float y = _lastElement.Position.Y - _lastElement.ScaledSize.Y - offset - (ContentSpacing * 1.5f);

            // The first-label branch only clears _firstLabel; both branches place the label at the
            // same (x, y).
            if (_firstLabel)
            {
                count.ParentAnchor = new Vector2(0, 1);
                count.Origin = new Vector2(0, 1);
                y -= 0;
                _firstLabel = false;

                count.Position = new Vector3(x, y, 0);

            }
            else
            {
                count.Position = new Vector3(x, y, 0);
            }

            _golCentered.AddChild(count);
            ProcessSize(count, false);
            return count;
        }

        /// <summary>
        /// Places a 22-pixel-high icon with a label beside it. Here the gap is ContentSpacing plus
        /// 1.5 times offset, so offset 2 gives 4 + 3 = 7 pixels, whereas AddLabel multiplies the
        /// spacing instead.
        /// </summary>
        private void AddLabelWithSprite(Sprite s, string text, Color color, float offset = 0)
        {
            float x = OffsetX*this.Size.Y;
            float y = _lastElement.Position.Y - _lastElement.ScaledSize.Y - ContentSpacing - (offset * 1.5f);

            var sprite = new ItemObject();
            sprite.SetSprite(s, false);
            sprite.AlphaOutline = true;
            sprite.ParentAnchor = new Vector2(0, 1);
            sprite.Origin = new Vector2(0, 1);
            sprite.ScaleAspectHeight(22);
            // The icon is raised by 3 times its exact scale, and its label is lowered by 4 times
            // that scale and set 5 pixels past the icon's right edge.
            sprite.Position = new Vector3(x, y + (sprite.ExactScale.Y*3), 0);
            _gol.AddChild(sprite);
            ProcessSize(sprite, false);

            var count = new LabelNode();
            count.Font = GameFont.Jaunt;
            count.Bold = true;
            count.ScaleTo(ContentScale);
            count.ParentAnchor = new Vector2(0, 1);
            count.Origin = new Vector2(0, 1);
            count.Color = color;
            count.Text = text;
            count.Position = sprite.Position + new Vector3(sprite.ScaledSize.X + 5, -sprite.ExactScale.Y*4, 0);
            _gol.AddChild(count);
            ProcessSize(count, false);
        }

        /// <summary>
        /// Instances have no state, so the hash is the reference hash and equals only for the same
        /// instance.
        /// </summary>
        protected override int GetHash(DesktopEmotesPageObject value)
        {
            return value.GetHashCode();
        }

        public override bool ValueEquals(object other)
        {
            // Any object that is not the marker type is unequal before any hashes are compared.
            if (!(other is DesktopEmotesPageObject))
                return false;

            return other.GetHashCode() == _hash;
        }

        /// <summary>
        /// Adds nothing to the base per-frame update.
        /// </summary>
        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
        }
    }
}
