/*
 * Shows a gold icon with an amount label beside it, both centred vertically on the left edge.
 * Sizing and placement match the glory display: the gap scales with the icon and the label is
 * raised by six of its own scale units. UpdateGold replaces the text and widens or narrows the
 * node and its GameObjectLayer to fit. The label is also drawn through labelParent, so LateUpdate
 * copies this node's Hidden flag onto it every frame.
 */
using FensaLia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using JalbeVia.Structures;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI
{
    public class GoldDisplay : Node
    {
        private readonly GameObjectLayer gol = new GameObjectLayer();
        private readonly LabelNode goldLabel;

        public GoldDisplay(float height, Node labelParent) : base()
        {
            var displayHeight = height;

            // gold
            var goldSprite = new SpriteNode(TextureManager.GetUI(FensaLia.Data.UI.Gold));
            goldSprite.ParentAnchor = new Vector2(0, 0.5f);
            goldSprite.Origin = new Vector2(0, 0.5f);
            goldSprite.SampleState = SampleStates.Point;
            goldSprite.ScaleAspectHeight(height);
            AddChild(goldSprite);

            // Horizontal gap of four icon-scale units between icon and label.
            var xOffset = (4 * goldSprite.Scale.Y);

            goldLabel = new LabelNode();
            goldLabel.Font = GameFont.Jaunt;
            goldLabel.ScaleTo(displayHeight);
            goldLabel.Origin = new Vector2(0, 0.5f);
            goldLabel.Position = new Vector3(goldSprite.ScaledSize.X + xOffset, -6 * goldLabel.Scale.Y, 0);
            goldLabel.ParentAnchor = new Vector2(0, 0.5f);
            goldLabel.Text = "0";
            goldLabel.ForceGameObjectDraw = true;
            AddChild(goldLabel);
            labelParent.AddDrawOnly(goldLabel);

            // Width spans from the left edge to the end of the label.
            Size = new Vector2(goldLabel.Position.X + goldLabel.ScaledSize.X, displayHeight);
            gol.Size = Size;
        }

        public void UpdateGold(string value)
        {
            goldLabel.Text = value;

            UpdateSize();
        }

        private void UpdateSize()
        {
            Size = new Vector2(goldLabel.Position.X + goldLabel.ScaledSize.X, Size.Y);
            gol.Size = Size;
        }

        /// <summary>
        /// Runs after the base update so the label follows any visibility change made this frame,
        /// which also covers where labelParent draws it.
        /// </summary>
        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);

            goldLabel.Hidden = Hidden;
        }
    }
}
