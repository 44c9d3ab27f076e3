/*
 * Shows a score tooltip: a large title, then the total and current score from the ScoreInfo, then
 * two paragraphs explaining those terms. The constructor runs Init to colour the window, seed a
 * 300-wide size and add two layers. It then stacks each paragraph with AddLabel, whose placement
 * is measured from _lastElement and Size in the DesktopTooltip base. Shield rows from
 * CreateShields and AddLabelWithSprite go to the separate _gol layer. ValueEquals matches a
 * ScoreInfo by comparing its hash code with _hash.
 */
using FensaLia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.UI.Attainments.TooltipObjects;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using System.Linq;
using Microsoft.Xna.Framework.Input;

namespace FensaLia.Darza.Game.UI.Desktop.Tooltips
{
    public class DesktopScoreTooltip : DesktopTooltip<ScoreInfo>
    {
        private GameObjectLayer _gol, _golCentered;
        private LabelNode _title, _description;

        private static float ContentSpacing => 4f;
        private static float ContentScale => 18;
        private static float OffsetX => 5f;

        private bool _firstLabel = true;
        public DesktopScoreTooltip(ScoreInfo value) : base(value)
        {
            // Init must come before the first AddLabel, because AddLabel adds to _golCentered.
            Init();
            // The title uses scale 1.5, so its text size is 27. As the first label, it clears
            // _firstLabel.
            _title = AddLabel("Attainment Score", Color.White, 1.5f);
            // {0:n0} uses group separators and no decimals in the current culture, so 1234567
            // shows as 1,234,567 under en-US. Each number sits on its own line inside the same
            // <c#e8e881>…<c/> markup that the explanatory labels use for their key terms.
            _description = AddLabel("Total Score: \n<c#e8e881>" + string.Format("{0:n0}", (value.TotalScore)) + "<c/>" +
                                    "\nCurrent Score: \n<c#e8e881>" + string.Format("{0:n0}", (value.CurrentScore)) + "<c/>", 
                Color.White);
            // Offset 10 puts each explanatory paragraph 16 past the previous element's bottom
            // instead of 6.
            AddLabel("<c#e8e881>Total Score<c/> refers to the sum of all attainments completed.", Color.White, 1f, 10);
            AddLabel("<c#e8e881>Current Score<c/> is the amount of score you currently have after purchasing wares from <c#e8e881>Semreh<c/>.", Color.White, 1f, 10);
        }

        private void Init()
        {
            SetWindowColor(UIColors.AccentGray);
            // Seeds the size with a node 300 wide and 0 tall before any label is placed.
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

        private void CreateShields()
        {
            // Builds seven rows for tiers 0 to 6, each with its attainment range. Only the first
            // row passes offset 10, which AddLabelWithSprite turns into 15 extra units of gap.
            AddLabelWithSprite(TextureManager.GetShieldTier(0), "0-4 attainments", Color.White, 10);
            AddLabelWithSprite(TextureManager.GetShieldTier(1), "5-9 attainments", Color.White);
            AddLabelWithSprite(TextureManager.GetShieldTier(2), "10-14 attainments", Color.White);
            AddLabelWithSprite(TextureManager.GetShieldTier(3), "15-19 attainments", Color.White);
            AddLabelWithSprite(TextureManager.GetShieldTier(4), "20-24 attainments", Color.White);
            AddLabelWithSprite(TextureManager.GetShieldTier(5), "25-28 attainments", Color.White);
            AddLabelWithSprite(TextureManager.GetShieldTier(6), "29 attainments", Color.White);
        }

        private LabelNode AddLabel(string text, Color color, float scale = 1f, float offset = 0)
        {
            var nodeLabel = new LabelNode();

            nodeLabel.Font = GameFont.Jaunt;
            nodeLabel.Bold = true;
            // Text size is 18 times scale, so the title's scale of 1.5 gives 27.
            nodeLabel.ScaleTo(ContentScale * scale);
            nodeLabel.ParentAnchor = new Vector2(0f, 1f);
            nodeLabel.Origin = new Vector2(0f, 1f);

            nodeLabel.Color = color;
            // A 300-wide window gives a wrap width of 267.
            nodeLabel.ScaledParagraphWidth = _window.Size.X - 33f;
            nodeLabel.Text = text;

            // The X offset is Size.Y times 5, read when the label is added.
            float offsetX = Size.Y * OffsetX;
            // Stacks in negative Y from the previous element: for a previous element at Y 0 that
            // is 30 tall, with offset 10, this gives 0 - 30 - 10 - 6 = -46.
            float offsetY = _lastElement.Position.Y - _lastElement.ScaledSize.Y - offset - ContentSpacing * 1.5f;

            // Both branches give the same placement; only the first call clears _firstLabel.
            if (_firstLabel == true)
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
            // The caller's offset is multiplied by 1.5 and the spacing is not, so offset 10 gives
            // a gap of 4 + 15 = 19.
            float offsetY = _lastElement.Position.Y - _lastElement.ScaledSize.Y - ContentSpacing - offset * 1.5f;

            ItemObject item = new ItemObject();
            item.SetSprite(s, false);
            item.AlphaOutline = true;
            item.ParentAnchor = new Vector2(0, 1);
            item.Origin = new Vector2(0, 1);
            item.ScaleAspectHeight(22);
            // The sprite is scaled to 22 high with its aspect kept, then lifted three ExactScale.Y
            // above offsetY.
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
            // The text starts 5 units past the sprite's width and ends one ExactScale.Y below
            // offsetY (3 up, then 4 down).
            nodeLabel.Position = item.Position + new Vector3(item.ScaledSize.X + 5, -item.ExactScale.Y * 4, 0);
            _gol.AddChild(nodeLabel);

            ProcessSize(nodeLabel);

        }

        protected override int GetHash(ScoreInfo value)
        {
            // The value is hashed with whatever GetHashCode ScoreInfo provides.
            return value.GetHashCode();
        }

        public override bool ValueEquals(object other)
        {
            if (!(other is ScoreInfo))
                return false;

            // Any ScoreInfo whose hash code equals _hash is treated as the same value.
            return other.GetHashCode() == _hash;
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
        }
    }
}
