/*
 * Builds a fixed-width desktop tooltip for an AttainmentsMainMenuObject whose only content is one
 * long, multi-paragraph description label. The constructor runs Init first, which sets the window
 * color and creates two child layers. AddLabel then places the label in one of those layers. Each
 * element is positioned from the base class's _lastElement and passed to ProcessSize, so elements
 * stack in call order.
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
    public class AttainmentsMainMenuTooltip : DesktopTooltip<AttainmentsMainMenuObject>
    {
        /// <summary>
        /// Receives the icon and text pairs from AddLabelWithSprite, while _golCentered receives
        /// the labels from AddLabel.
        /// </summary>
        private GameObjectLayer _gol;
        private GameObjectLayer _golCentered;
        private LabelNode _title;
        private LabelNode _description;
        private LabelNode _test;

        /// <summary>
        /// AddLabel leaves 1.5 times this gap (6), and AddLabelWithSprite leaves it once (4).
        /// </summary>
        static float ContentSpacing => 4f;
        static float ContentScale => 18f;
        static float OffsetX => 5f;

        public AttainmentsMainMenuTooltip(AttainmentsMainMenuObject value) : base(value)
        {
            Init();
            // This must come after Init, because AddLabel adds to _golCentered, which is null
            // until Init creates it. The bracketed [c#…]…[c/] spans mark colored runs inside the
            // text.
            _description = AddLabel("Attainments is a system run by [c#0xffff77]Semreh, the Curator[c/]. You can find him in the Tavern. Semreh is a wealthy deity who entered the Dominion in search of his wife and child.\n\nComplete challenges called Attainments to be rewarded with Score that can be spent on various wares available in Semreh's Shop (coming soon). Top the leaderboards (coming soon) and see your essence displayed on the podium behind him.\n\nAttainments are an endgame goal system with a perpetually moving goalpost. Each update will bring more attainments for the most devoted players to attain.\n\n[c#cf7b5f]Divine Attainments[c/] are Attainments more difficult than the rest. They are reserved for incredibly challenging and/or time-consuming achievements.\n\n[c#0xa25870]Stellar Attainments[c/] are Attainments more difficult than the rest but easier than Divine Attainments.", Color.White);
        }

        void Init()
        {
            SetWindowColor(UIColors.AccentGray);

            // A zero-height node 300 wide goes through ProcessSize ahead of all content. It is
            // never passed to AddChild, so nothing visible is added.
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

            // Text wraps at the window width less 33; a 300-wide window, for example, wraps at
            // 267.
            nodeTitle.ScaledParagraphWidth = _window.Size.X - 33f;
            nodeTitle.Text = text;
            
            float posX = Size.Y * OffsetX;
            // Worked example: a previous element at Y -10 with scaled height 20 and offset 0 gives
            // -10 - 20 - 0 - 6 = -36, so the label sits below it with a 6-unit gap.
            float posY = _lastElement.Position.Y - _lastElement.ScaledSize.Y - offset - (ContentSpacing * 1.5f);

            // Only the first call takes this branch and clears the flag; the position it sets is
            // the same as in the other branch.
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

            _golCentered.AddChild(nodeTitle);

            ProcessSize(nodeTitle);

            return nodeTitle;
        }

        void AddLabelWithSprite(Sprite s, string text, Color color, float offset = 0f)
        {
            float posX = Size.Y * OffsetX;
            // The gap here is ContentSpacing once plus 1.5 times offset. For example, a previous
            // element at -36 with height 40 and offset 2 gives -36 - 40 - 4 - 3 = -83.
            float posY = _lastElement.Position.Y - _lastElement.ScaledSize.Y - ContentSpacing - (offset * 1.5f);

            ItemObject io = new ItemObject();
            io.SetSprite(s, false);
            io.AlphaOutline = true;
            io.ParentAnchor = new Vector2(0f, 1f);
            io.Origin = new Vector2(0f, 1f);
            // The icon is scaled to height 22, keeping its aspect ratio, and is then moved up by
            // three times its exact vertical scale.
            io.ScaleAspectHeight(22);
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
            // The text starts 5 units past the icon's scaled width and four exact-scale steps
            // lower than the icon.
            nameText.Position = io.Position + new Vector3(io.ScaledSize.X + 5f, (-io.ExactScale.Y * 4f), 0f);
            _gol.AddChild(nameText);
            ProcessSize(nameText);
        }

        protected override int GetHash(AttainmentsMainMenuObject value)
        {
            return value.GetHashCode();
        }

        public override bool ValueEquals(object other)
        {
            if (!(other is AttainmentsMainMenuObject))
                return false;

            // Equality is hash equality only, so two distinct values with equal hashes count as
            // equal.
            return other.GetHashCode() == (_hash);
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
        }
    }
}
