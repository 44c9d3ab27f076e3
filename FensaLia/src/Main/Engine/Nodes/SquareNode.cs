/*
 * Draws a filled, optionally cropped rectangle of size units using one small generated texture
 * that all SquareNodes share, created by the first instance. The anchor offset is recomputed from
 * size on every draw, so size and anchorPoint can change between frames, and contains tests points
 * against the anchored rectangle scaled by touchScalar.
 */
using FensaLia.Main.Engine.Textures;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Main.Engine.Nodes
{
    public class SquareNode : Node
    {

        public Vector2 anchorPoint
        {
            get
            {
                return _anchorPoint;
            }
            set
            {
                _anchorPoint = value;
            }
        }
        /// <summary>
        /// Fractions of size, with (0, 0, 1, 1) for the whole rectangle; draw turns them into a
        /// pixel source rectangle, e.g. Width 0.5 with a size of 200 gives 100.
        /// </summary>
        public FRectangle crop = new FRectangle(0, 0, 1, 1);

        public Vector2 drawOffset;

        public Vector2 size;

        /// <summary>
        /// Static, so every instance draws with the one texture generated by the first constructor
        /// call.
        /// </summary>
        private static Texture2D _texture;
        private Vector2 _anchorPoint;
        public Vector2 touchScalar = Vector2.One;

        public SquareNode(Vector2 size)
        {
            this.size = size;
            if (_texture == null)
            {
                _texture = TextureLibrary.generateSmallSquare();
            }
            this.anchorPoint = new Vector2(0.5f, 0.5f);

        }

        public override void draw(SpriteBatch spriteBatch, Vector2 currentPosition, float currentRotation, Vector2 currentScale, float currentAlpha)
        {
            if (hidden)
            {
                return;
            }
            var newScale = currentScale * this.scale;
            // Recomputed every frame, so the public drawOffset only reflects the last draw.
            this.drawOffset = new Vector2(_anchorPoint.X * size.X, _anchorPoint.Y * size.Y);
            // The color's own alpha scales all four channels once more, e.g. A = 128 at full node
            // alpha roughly halves the RGB channels and quarters the alpha.
            spriteBatch.Draw(_texture,
                currentPosition + rotatePos(currentRotation, position * currentScale) - rotatePos(currentRotation + rotation, drawOffset * newScale),
                          new Rectangle((int)(crop.X * size.X),
                                       (int)(crop.Y * size.Y),
                                       (int)(crop.Width * size.X),
                                       (int)(crop.Height * size.Y)),
                          color * (currentAlpha * alpha * (color.A/255f)),
                          currentRotation + rotation,
                          Vector2.Zero, newScale,
                          SpriteEffects.None, 0);
            base.draw(spriteBatch, currentPosition, currentRotation, currentScale, currentAlpha);
        }

        public override bool contains(Vector2 point)
        {
            if (_texture == null)
            {
                return false;
            }
            // touchScalar scales the hit box about the anchor, e.g. (2, 2) with the centre anchor
            // doubles width and height and keeps the box centred on position.
            Vector2 size = this.size * scale * touchScalar;
            Vector2 pos = position - this.anchorPoint * size;
            if (point.X > pos.X && point.X < pos.X + (size.X) && point.Y > pos.Y && point.Y < pos.Y + (size.Y))
            {
                return true;
            }
            return false;
        }

    }

    /// <summary>
    /// Float rectangle used for SquareNode.crop, whose values are fractions rather than pixels.
    /// </summary>
    public struct FRectangle
    {
        public float X, Y;
        public float Width, Height;

        public FRectangle(float X, float Y, float Width, float Height)
        {
            this.X = X;
            this.Y = Y;
            this.Width = Width;
            this.Height = Height;
        }
    }
}
