/*
 * Builds a desktop tooltip for the shop page that shows a single white text label inside a
 * 300-wide gray window. AttainmentsShopPageObject is an empty class used only as the tooltip's
 * value type. The constructor calls Init before AddLabel, because the label goes into the
 * _golCentered layer that Init creates. AddLabel positions each element below the base class's
 * _lastElement and registers it with ProcessSize.
 */
using Microsoft.Xna.Framework;
using FensaLia.Nodes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.UI.Attainments;
using FensaLia.Darza.Game.UI.Attainments.TooltipObjects;

namespace FensaLia.Darza.Game.UI.Desktop.Tooltips
{
    /// <summary>
    /// It has no fields and no GetHashCode override, so its hash is the default per-instance object
    /// hash.
    /// </summary>
    public class AttainmentsShopPageObject
    {
        public AttainmentsShopPageObject() { }
    }

    public class AttainmentsShopPageTooltip : DesktopTooltip<AttainmentsShopPageObject>
    {
        private GameObjectLayer _gol;
        private GameObjectLayer _golCentered;
        private LabelNode _title;
        private LabelNode _description;
        private LabelNode _test;

        /// <summary>
        /// Spacing unit: AddLabel subtracts 6 between elements, AddLabelWithSprite subtracts 4.
        /// </summary>
        static float ContentSpacing => 4f;
        /// <summary>
        /// Base text size; AddLabel multiplies it by its scale argument, so a scale of 1.5 gives
        /// 27.
        /// </summary>
        static float ContentScale => 18f;
        static float OffsetX => 5f;

        public AttainmentsShopPageTooltip(AttainmentsShopPageObject value) : base(value)
        {
            Init();
            _description = AddLabel("shop blah blah edit this later", Color.White);
        }

        void Init()
        {
            SetWindowColor(UIColors.AccentGray);

            // ProcessSize sees a 300-wide, zero-height node before any label; the node is never
            // added as a child.
            ProcessSize(new Node() { Size = new Vector2(300f, 0f) });

            _gol = new GameObjectLayer();
            _gol.ParentAnchor = new Vector2(0f, 1f);
            _gol.Origin = new Vector2(0f, 1f);
            AddChild(_gol);

            _golCentered = new GameObjectLayer();
            _golCentered.ParentAnchor = new Vector2(0f, 1f);
            _golCentered.Position.X = 0f;
            AddChild(_golCentered);
        }

        bool _firstLabel = true;
        LabelNode AddLabel(string text, Color color, float scale = 1f, float offset = 0f)
        {
            LabelNode nodeTitle = new LabelNode();
            nodeTitle.Font = GameFont.Jaunt;
            nodeTitle.Bold = true;
            nodeTitle.ScaleTo(ContentScale * scale);
            nodeTitle.ParentAnchor = new Vector2(0f, 1f);
            nodeTitle.Origin = new Vector2(0f, 1f);
            nodeTitle.Color = color;

            // The wrap width is the window width minus 33.
            nodeTitle.ScaledParagraphWidth = _window.Size.X - 33f;
            nodeTitle.Text = text;
            
            float posX = Size.Y * OffsetX;
            // For example, with the previous element at Y 0, height 15 and offset 2, this gives 0
            // - 15 - 2 - 6 = -23.
            float posY = _lastElement.Position.Y - _lastElement.ScaledSize.Y - offset - (ContentSpacing * 1.5f);

            if (_firstLabel)
            {
                nodeTitle.ParentAnchor = new Vector2(0f, 1f);
                nodeTitle.Origin = new Vector2(0f, 1f);
                posY -= (0f);
               
                _firstLabel = false;
                nodeTitle.Position = new Vector3(posX, posY, 0f);
            }
            else
            {
                nodeTitle.Position = new Vector3(posX, posY, 0f);
            }

            // AddLabel labels go into _golCentered, while AddLabelWithSprite pairs go into _gol.
            _golCentered.AddChild(nodeTitle);

            ProcessSize(nodeTitle);

            return nodeTitle;
        }

        void AddLabelWithSprite(Sprite s, string text, Color color, float offset = 0f)
        {
            float posX = Size.Y * OffsetX;
            float posY = _lastElement.Position.Y - _lastElement.ScaledSize.Y - ContentSpacing - (offset * 1.5f);

            ItemObject io = new ItemObject();
            io.SetSprite(s, false);
            io.AlphaOutline = true;
            io.ParentAnchor = new Vector2(0f, 1f);
            io.Origin = new Vector2(0f, 1f);
            io.ScaleAspectHeight(22);
            // The icon's Y is raised by three times its exact vertical scale, after it has been
            // scaled to height 22.
            io.Position = new Vector3(posX, posY + (io.ExactScale.Y * 3f), 0f);
            _gol.AddChild(io);
            ProcessSize(io);

            LabelNode nameText = new LabelNode();
            nameText.Font = GameFont.Jaunt;
            nameText.Bold = true;
            nameText.ScaleTo(ContentScale);
            nameText.ParentAnchor = new Vector2(0f, 1f);
            nameText.Origin = new Vector2(0f, 1f);
            nameText.Color = color;
            nameText.Text = text;
            // The text is placed 5 units right of the icon and four exact-scale steps lower than
            // it.
            nameText.Position = io.Position + new Vector3(io.ScaledSize.X + 5f, (-io.ExactScale.Y * 4f), 0f);
            _gol.AddChild(nameText);
            ProcessSize(nameText);
        }

        protected override int GetHash(AttainmentsShopPageObject value)
        {
            return value.GetHashCode();
        }

        public override bool ValueEquals(object other)
        {
            if (!(other is AttainmentsShopPageObject))
                return false;

            // Because the page object keeps the default hash, a different instance matches only if
            // its default hash happens to equal _hash.
            return other.GetHashCode() == (_hash);
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
        }
    }
}
