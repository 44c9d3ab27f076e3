/*
 * Displays centred, bold, outlined text whose height is a fixed fraction of the scene height,
 * wrapping at three quarters of the scene width.
 */
using FensaLia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI
{
    public class GlowLabel : Node
    {
        private const float Scene_Scale = 0.066f;

        private readonly LabelNode _label;
        private float _height;

        public GlowLabel(Scene scene, string label, Color color, float scale = 1.0f)
        {
            // With an 800-high scene and scale 1, the label height is 800 * 0.066 = 52.8.
            _height = (scene.Size.Y * Scene_Scale) * scale;

            _label = new LabelNode()
            {
                Font = GameFont.Jaunt,
                Outlined = true,
                Layer = 10,
                Bold = true,
                Alignment = Alignment.Center,
                ScaledParagraphWidth = scene.Size.X * 0.75f,
                Text = label,
                Color = color,
                ForceGameObjectDraw = true
            };
            _label.ScaleTo(_height);
            AddChild(_label);
        }

        /// <summary>
        /// Multiplies the incoming alpha by this node's own Alpha, so fading the GlowLabel also
        /// fades its label.
        /// </summary>
        public override void Draw(GameRenderer renderer, float alpha)
        {
            DrawChildren(renderer, alpha * Alpha);
        }

        /// <summary>
        /// Returns the label's scaled height rather than the requested _height.
        /// </summary>
        public float GetLabelHeight()
        {
            return _label.ScaledSize.Y;
        }
    }
}
