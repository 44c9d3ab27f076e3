/*
 * Shows a glory icon followed by a numeric label, both centred vertically on the node's left edge.
 * The icon is scaled to the requested height. The label sits to its right, and the gap grows with
 * the icon's scale. The label is also registered for drawing with labelParent. UpdateGlory changes
 * the text and recomputes the width, so the size of the node and its GameObjectLayer follows the
 * label's length.
 */
using FensaLia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using JalbeVia.Structures;
using FensaLia.Darza.Game.Objects.Entities;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI
{
    public class GloryDisplay : Node
    {
        private readonly GameObjectLayer gol = new GameObjectLayer();
        private readonly SpriteNode glorySprite;
        private readonly LabelNode gloryLabel;
        private float xOffset;

        public GloryDisplay(float height, Node labelParent) : base()
        {
            var displayHeight = height;

            // Glory
            glorySprite = new SpriteNode(TextureManager.GetUI(FensaLia.Data.UI.Glory));
            glorySprite.ParentAnchor = new Vector2(0, 0.5f);
            glorySprite.Origin = new Vector2(0, 0.5f);
            glorySprite.SampleState = SampleStates.Point;
            glorySprite.ScaleAspectHeight(height);
            AddChild(glorySprite);

            // Gap of four icon-scale units between icon and label; the label is also raised by six
            // of its own scale units.
            xOffset = (4 * glorySprite.Scale.Y);

            gloryLabel = new LabelNode();
            gloryLabel.Font = GameFont.Jaunt;
            gloryLabel.ScaleTo(displayHeight);
            gloryLabel.Origin = new Vector2(0, 0.5f);
            gloryLabel.Position = new Vector3(glorySprite.ScaledSize.X + xOffset, -6 * gloryLabel.Scale.Y, 0);
            gloryLabel.ParentAnchor = new Vector2(0, 0.5f);
            gloryLabel.Text = "0";
            gloryLabel.ForceGameObjectDraw = true;
            AddChild(gloryLabel);
            labelParent.AddDrawOnly(gloryLabel);

            // Width runs from the left edge to the label's right end, and height stays at the
            // requested height.
            Size = new Vector2(gloryLabel.Position.X + gloryLabel.ScaledSize.X, displayHeight);
            gol.Size = Size;
        }

        public void UpdateGlory(string value)
        {
            gloryLabel.Text = value;

            UpdateSize();
        }

        /// <summary>
        /// Only the width is recomputed; the height set in the constructor is kept.
        /// </summary>
        private void UpdateSize()
        {
            Size = new Vector2(gloryLabel.Position.X + gloryLabel.ScaledSize.X, Size.Y);
            gol.Size = Size;
        }
    }
}
