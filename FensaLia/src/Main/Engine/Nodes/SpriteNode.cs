/*
 * Draws a texture as a nine-slice sprite: scaleRect marks the middle of the texture, which
 * stretches to fill the drawn size, while the four corners keep their pixel size and the four
 * edges stretch along one axis only. Each slice is intersected with crop before drawing, so crop
 * limits which part of the texture appears. The draw position combines the parent's transform, the
 * node's own position, rotation and scale, and an anchor offset in texture pixels; contains tests
 * points against the cropped, anchored, scaled rectangle.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;

namespace FensaLia.Main.Engine.Nodes
{
    public class SpriteNode : Node
    {
        public Texture2D texture
        {
            get
            {
                return _texture;
            }
            // A new texture resets crop to its full bounds; setting null leaves crop as it was.
            set
            {
                _texture = value;
                if (_texture != null)
                {
                    this.crop = _texture.Bounds;
                }
            }
        }
        public Rectangle scaleRect;
        private Texture2D _texture;
        public Rectangle crop;

        public Vector2 anchorPoint
        {
            get
            {
                return _anchorPoint;
            }
            // Reads texture.Width and Height, so a texture must be set first; the offset is
            // computed only here and is not refreshed if the texture changes later.
            set
            {
                _anchorPoint = value;
                drawOffset = new Vector2(_anchorPoint.X * texture.Width, _anchorPoint.Y * texture.Height);
            }
        }

        private Vector2 _anchorPoint;
        /// <summary>
        /// Anchor offset in unscaled texture pixels, e.g. anchor (0.5, 0.5) on a 64×32 texture
        /// gives (32, 16).
        /// </summary>
        public Vector2 drawOffset;

        public Vector2 size
        {
            get
            {
                if (texture != null)
                {
                    return new Vector2(texture.Width * scale.X, texture.Height * scale.Y);
                }
                return Vector2.Zero;
            }
            // Turns a target size into a scale, e.g. 128×64 on a 64×32 texture sets scale (2, 2);
            // without a texture it falls back to scale one.
            set
            {
                if (texture != null)
                {
                    scale = new Vector2(value.X / texture.Width, value.Y / texture.Height);
                }
                else
                {
                    scale = Vector2.One;
                }
            }
        }

        /// <summary>
        /// Clears the texture through its setter, which leaves crop unchanged.
        /// </summary>
        public override void dispose()
        {
            base.dispose();
            texture = null;
        }

        public SpriteNode(Texture2D texture)
        {
            this.texture = texture;
            if (texture != null)
            {
                this.anchorPoint = new Vector2(0.5f, 0.5f);
                // This default covers the whole texture, which gives the border slices zero width
                // or height, so the sprite is drawn as one stretched centre.
                this.scaleRect = new Rectangle(0, 0, texture.Width, texture.Height);
            }
                
        }

        /// <summary>
        /// Gives the same scale as the size setter but has no fallback for a missing texture.
        /// </summary>
        public void scaleTo(Vector2 size)
        {
            this.scale = new Vector2(size.X / texture.Width, size.Y / texture.Height);
        }

        public override void draw(SpriteBatch spriteBatch, Vector2 currentPosition, float currentRotation, Vector2 currentScale, float currentAlpha)
        {
            if (hidden)
            {
                return;
            }
            if (texture != null)
            {
                var newScale = currentScale * this.scale;
                var newRotation = currentRotation + this.rotation;
                var size = new Vector2(newScale.X * texture.Width, newScale.Y * texture.Height);
                // Top-left of the sprite: the parent origin plus this node's position, scaled and
                // rotated by the parent, minus the anchor offset scaled and rotated by the
                // combined transform.
                var drawPos = currentPosition +
                    rotatePos(currentRotation, position * currentScale) - rotatePos(newRotation, drawOffset * newScale);
                var newColor = color * (currentAlpha * alpha);
                // Centre scale is the drawn size minus the two margins, divided by the centre
                // width; e.g. a 30-wide texture with scaleRect (10, 10, 10, 10) drawn 60 wide
                // gives (60 - 20)/10 = 4, so the centre covers 40 units and each side 10. The
                // right and bottom margins are taken to be as wide as the left and top ones.
                var thirdScale = new Vector2((size.X - scaleRect.X * 2) / scaleRect.Width, (size.Y - scaleRect.Y * 2) / scaleRect.Height);
                var overLapOne = getOverlap(scaleRect, crop);
                // On-screen size of the cropped centre, used to place the right column and bottom
                // row; in the example above it is 10 × 4 = 40, so the right column starts at 10 +
                // 40 = 50.
                var croppedScale = new Vector2(overLapOne.Width * thirdScale.X, overLapOne.Height * thirdScale.Y);
                // Every slice offset below is rotated with the combined rotation so the pieces
                // stay joined when the sprite turns; the offsets are in unscaled pixels.
                if (!overLapOne.IsEmpty)
                {
                    spriteBatch.Draw(texture,
                    drawPos + rotatePos(newRotation, new Vector2(scaleRect.X, scaleRect.Y)),
                    overLapOne, newColor, newRotation, Vector2.Zero, thirdScale, SpriteEffects.None, 0);
                }



                // Top-left corner, drawn at scale one so corners keep their pixel size at any node
                // scale.
                var rectTwo = new Rectangle(0, 0, scaleRect.X, scaleRect.Y);
                var overlapTwo = getOverlap(rectTwo, crop);
                if (!overlapTwo.IsEmpty)
                {
                    spriteBatch.Draw(texture,
                    drawPos,
                    overlapTwo, newColor, newRotation, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
                }

                // Top edge, stretched horizontally by the centre scale while keeping its height.
                var rectThree = new Rectangle(scaleRect.X, 0, scaleRect.Width, scaleRect.Y);
                var overlapThree = getOverlap(rectThree, crop);
                if (!overlapThree.IsEmpty)
                {
                    spriteBatch.Draw(texture,
                    drawPos + rotatePos(newRotation, new Vector2(scaleRect.X, 0)),
                    overlapThree, newColor, newRotation, Vector2.Zero, new Vector2(thirdScale.X, 1), SpriteEffects.None, 0);
                }

                // Top-right corner; its width reuses scaleRect.X as the right margin.
                var rectFour = new Rectangle(scaleRect.X + scaleRect.Width, 0, scaleRect.X, scaleRect.Y);
                var overlapFour = getOverlap(rectFour, crop);
                if (!overlapFour.IsEmpty)
                {
                    spriteBatch.Draw(texture,
                    drawPos + rotatePos(newRotation, new Vector2(scaleRect.X + croppedScale.X, 0)),
                    overlapFour, newColor, newRotation, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
                }

                // Left edge, stretched vertically only.
                var rectFive = new Rectangle(0, scaleRect.Y, scaleRect.X, scaleRect.Height);
                var overlapFive = getOverlap(rectFive, crop);
                if (!overlapFive.IsEmpty)
                {
                    spriteBatch.Draw(texture,
                    drawPos + rotatePos(newRotation, new Vector2(0, scaleRect.Y)),
                    overlapFive, newColor, newRotation, Vector2.Zero, new Vector2(1, thirdScale.Y), SpriteEffects.None, 0);
                }

                // Right edge, stretched vertically only and placed after the stretched centre.
                var rectSix = new Rectangle(scaleRect.X + scaleRect.Width, scaleRect.Y, scaleRect.X, scaleRect.Height);
                var overlapSix = getOverlap(rectSix, crop);
                if (!overlapSix.IsEmpty)
                {
                    spriteBatch.Draw(texture,
                    drawPos + rotatePos(newRotation, new Vector2(scaleRect.X + croppedScale.X, scaleRect.Y)),
                    overlapSix, newColor, newRotation, Vector2.Zero, new Vector2(1, thirdScale.Y), SpriteEffects.None, 0);
                }

                // Bottom-left corner; its height reuses scaleRect.Y as the bottom margin.
                var rectSeven = new Rectangle(0, scaleRect.Y + scaleRect.Height, scaleRect.X, scaleRect.Y);
                var overlapSeven = getOverlap(rectSeven, crop);
                if (!overlapSeven.IsEmpty)
                {
                    spriteBatch.Draw(texture,
                    drawPos + rotatePos(newRotation, new Vector2(0, scaleRect.Y + croppedScale.Y)),
                    overlapSeven, newColor, newRotation, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
                }


                // Bottom edge, stretched horizontally only.
                var rectEight = new Rectangle(scaleRect.X, scaleRect.Y + scaleRect.Height, scaleRect.Width, scaleRect.Y);
                var overlapEight = getOverlap(rectEight, crop);
                if (!overlapEight.IsEmpty)
                {
                    spriteBatch.Draw(texture,
                    drawPos + rotatePos(newRotation, new Vector2(scaleRect.X, scaleRect.Y + croppedScale.Y)),
                    overlapEight, newColor, newRotation, Vector2.Zero, new Vector2(thirdScale.X, 1), SpriteEffects.None, 0);
                }

                // Bottom-right corner, offset by both margins and the stretched centre.
                var rectNine = new Rectangle(scaleRect.X + scaleRect.Width, scaleRect.Y + scaleRect.Height, scaleRect.X, scaleRect.Y);
                var overlapNine = getOverlap(rectNine, crop);
                if (!overlapNine.IsEmpty)
                {
                    spriteBatch.Draw(texture,
                    drawPos + rotatePos(newRotation, new Vector2(scaleRect.X + croppedScale.X, scaleRect.Y + croppedScale.Y)),
                    overlapNine, newColor, newRotation, Vector2.Zero, Vector2.One, SpriteEffects.None, 0);
                }

            }
            // Also reached by a sprite without a texture; only the hidden check returns before it.
            base.draw(spriteBatch, currentPosition, currentRotation, currentScale, currentAlpha);
        }

        private Rectangle getOverlap(Rectangle r1, Rectangle r2)
        {
            return Rectangle.Intersect(r1, r2);
        }

        /// <summary>
        /// Hit box is the cropped texture size times scale, shifted back by the anchor and forward
        /// by the crop origin; points exactly on an edge count as outside.
        /// </summary>
        public override bool contains(Vector2 point)
        {
            if (texture == null)
            {
                return false;
            }
            Vector2 size = new Vector2(crop.Width, crop.Height) * scale;
            Vector2 pos = position - this.anchorPoint * size;
            pos += new Vector2(crop.X, crop.Y) * scale;
            if (point.X > pos.X && point.X < pos.X + (size.X) && point.Y > pos.Y && point.Y < pos.Y + (size.Y))
            {
                return true;
            }
            return false;
        }

    }
}
