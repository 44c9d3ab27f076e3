/*
 * Shows the shield rank tooltip: a title, a line on shield attainments, a Claims Required heading
 * and a sprite-and-text row for each of seven shield tiers. The constructor runs Init, which
 * colours the window, seeds a 250-wide size and adds two layers. AddLabel then stacks the text on
 * _golCentered, and CreateShields adds the tier rows to _gol. Every placement is measured from
 * _lastElement and Size in the DesktopTooltip base, and ProcessSize is called with each new node.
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
    public class DesktopShieldRankTooltip : DesktopTooltip<ShieldRankInfo>
    {
        private GameObjectLayer _gol, _golCentered;
        private LabelNode _title, _description;

        private static float ContentSpacing => 4f;
        private static float ContentScale => 18;
        private static float OffsetX => 5f;

        private bool _firstLabel = true;
        public DesktopShieldRankTooltip(ShieldRankInfo value) : base(value)
        {
            // Init must run first, because both AddLabel and AddLabelWithSprite add to layers that
            // Init creates.
            Init();
            // Scale 1.5 gives a text size of 27. As the first label, it clears _firstLabel.
            _title = AddLabel("Shield Rank", Color.White, 1.5f);

            _description = AddLabel("<c#e8e881>Shield Attainments<c/> level up your shield rank and reward you gold when claimed.", Color.White);
            CreateShields();
        }

        private void Init()
        {
            SetWindowColor(UIColors.AccentGray);
            // Seeds the size with a node 250 wide and 0 tall.
            ProcessSize(new Node { Size = new Vector2(250, 0)});
            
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
            // Reassigns _description, so after construction the field holds this heading rather
            // than the paragraph above. The leading newline and scale 1.25 (text size 22.5) set it
            // apart.
            _description = AddLabel("\nClaims Required:", Color.White, 1.25f);
            // Rows for tiers 0 to 6; the last row shows "All rewards claimed" instead of a count.
            // No offset is passed, so each row's gap is the bare ContentSpacing of 4.
            AddLabelWithSprite(TextureManager.GetShieldTier(0), "0-4", Color.White);
            AddLabelWithSprite(TextureManager.GetShieldTier(1), "5-9", Color.White);
            AddLabelWithSprite(TextureManager.GetShieldTier(2), "10-14", Color.White);
            AddLabelWithSprite(TextureManager.GetShieldTier(3), "15-19", Color.White);
            AddLabelWithSprite(TextureManager.GetShieldTier(4), "20-24", Color.White);
            AddLabelWithSprite(TextureManager.GetShieldTier(5), "25-28", Color.White);
            AddLabelWithSprite(TextureManager.GetShieldTier(6), "All rewards claimed", Color.White);
        }

        /// <summary>
        /// This AddLabel takes no offset, so the gap under the previous element is always 6
        /// (ContentSpacing * 1.5).
        /// </summary>
        private LabelNode AddLabel(string text, Color color, float scale = 1f)
        {
            var nodeLabel = new LabelNode();

            nodeLabel.Font = GameFont.Jaunt;
            nodeLabel.Bold = true;
            nodeLabel.ScaleTo(ContentScale * scale);
            nodeLabel.ParentAnchor = new Vector2(0f, 1f);
            nodeLabel.Origin = new Vector2(0f, 1f);

            nodeLabel.Color = color;
            // A 250-wide window gives a wrap width of 217.
            nodeLabel.ScaledParagraphWidth = _window.Size.X - 33f;
            nodeLabel.Text = text;

            // The X offset is Size.Y times 5, read at the moment the label is added.
            float offsetX = Size.Y * OffsetX;
            // For example, a previous element at Y -20 that is 25 tall gives -20 - 25 - 6 = -51.
            float offsetY = _lastElement.Position.Y - _lastElement.ScaledSize.Y - ContentSpacing * 1.5f;

            // Both branches set the same placement; the first call only differs in clearing
            // _firstLabel.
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
            // With the default offset of 0, this is the previous element's position minus its
            // height minus 4.
            float offsetY = _lastElement.Position.Y - _lastElement.ScaledSize.Y - ContentSpacing - offset * 1.5f;

            ItemObject item = new ItemObject();
            item.SetSprite(s, false);
            item.AlphaOutline = true;
            item.ParentAnchor = new Vector2(0, 1);
            item.Origin = new Vector2(0, 1);
            item.ScaleAspectHeight(22);
            // The sprite is 22 high after ScaleAspectHeight and is lifted three ExactScale.Y above
            // offsetY.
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
            // The text starts 5 units right of the sprite and sits four ExactScale.Y lower than
            // it. No paragraph width is set, so long tier text is not given a wrap width here.
            nodeLabel.Position = item.Position + new Vector3(item.ScaledSize.X + 5, -item.ExactScale.Y * 4, 0);
            _gol.AddChild(nodeLabel);

            ProcessSize(nodeLabel);

        }

        protected override int GetHash(ShieldRankInfo value)
        {
            // Uses whatever GetHashCode ShieldRankInfo provides; ValueEquals compares other values
            // against _hash.
            return value.GetHashCode();
        }

        /// <summary>
        /// This checks for ShieldRankInfo and compares hash codes alone.
        /// </summary>
        public override bool ValueEquals(object other)
        {
            if (!(other is ShieldRankInfo))
                return false;

            return other.GetHashCode() == _hash;
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
        }
    }
}
