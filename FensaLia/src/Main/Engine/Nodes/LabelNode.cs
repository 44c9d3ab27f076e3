/*
 * Draws a single-line text label with a bitmap font, tinted touchColor while touched. textSize
 * sets the pixel height of the letter O, and the label is aligned around its position. Setting
 * text or textSize remeasures size, which both draw and contains use for alignment.
 */
using MonoGame.Extended.BitmapFonts;
 using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

 namespace FensaLia.Main.Engine.Nodes
{
    public class LabelNode : Node
    {
        private string _text = "";

        /// <summary>
        /// Newlines become " | " so the label stays on one line; size is remeasured at the current
        /// scale.
        /// </summary>
        public string text { get => _text; set { _text = value.Replace("\n", " | "); size = font.MeasureString(_text) * scale.X; } }

        public Color touchColor = Color.Gray;

        public VerticalAlignment vAlign = VerticalAlignment.Center;

        public HorizontalAlignment hAlign = HorizontalAlignment.Center;

        private float _textSize = 40f;

        private bool touched = false;

        public Vector2 size = Vector2.Zero;

        public float textSize { get => _textSize; set { _textSize = value; size = font.MeasureString(_text) * scale.X; } }

        private bool _bold;

        public bool bold { get => _bold; set { _bold = value; font = MainGame.font(outlined, bold); } }

        private bool _outlined;

        public bool outlined { get => _outlined; set { _outlined = value; font = MainGame.font(outlined, bold); } }

        /// <summary>
        /// Scale is derived from textSize: if the font's O is 20 pixels tall, textSize 40 gives
        /// scale 2, and setting scale 2 sets textSize back to 40.
        /// </summary>
        public override Vector2 scale { get => new Vector2(textSize / font.MeasureString("O").Height); set => textSize = font.MeasureString("O").Height * value.X; }

        public BitmapFont font;

        public LabelNode() {
            // font must be set here, before any object initializer sets text or textSize, because
            // both setters measure with it.
            font = MainGame.font(outlined, bold);
        }

        public override void draw(SpriteBatch spriteBatch, Vector2 currentPosition, float currentRotation, Vector2 currentScale, float currentAlpha)
        {
            if (hidden)
            {
                return;
            }
            // Alignment offset within size is 0 for Left or Top, half for Center and the full size
            // otherwise; a centred 120x40 label is drawn from position minus (60, 20).
            float x = hAlign == HorizontalAlignment.Left ? 0 : hAlign == HorizontalAlignment.Center ? size.X / 2 : size.X;
            float y = vAlign == VerticalAlignment.Top ? 0 : vAlign == VerticalAlignment.Center ? size.Y / 2 : size.Y;
            spriteBatch.DrawString(font, text, currentPosition + rotatePos(currentRotation, (position - new Vector2(x, y)) * currentScale), (touched ? touchColor : color) * (currentAlpha * alpha), currentRotation + rotation, Vector2.Zero, currentScale * scale, SpriteEffects.None, 0f);
            base.draw(spriteBatch, currentPosition, currentRotation, currentScale, currentAlpha);
        }

        public override bool contains(Vector2 point)
        {
            float x = hAlign == HorizontalAlignment.Left ? 0 : hAlign == HorizontalAlignment.Center ? size.X / 2 : size.X;
            float y = vAlign == VerticalAlignment.Top ? 0 : vAlign == VerticalAlignment.Center ? size.Y / 2 : size.Y;
            // Checks the aligned box in local coordinates only, ignoring parent transforms; points
            // on the edges count as outside.
            if (point.X > position.X - x && point.X < position.X - x + size.X && point.Y > position.Y - y && point.Y < position.Y - y + size.Y)
            {
                return true;
            }
            return false;
        }

        public override void touchBegan(TouchLocation touch)
        {
            // Makes draw use touchColor until touchEnded.
            touched = true;
            base.touchBegan(touch);
        }

        public override void touchEnded(TouchLocation touch, bool contains)
        {
            touched = false;
            base.touchEnded(touch, contains);
        }



    }
}
