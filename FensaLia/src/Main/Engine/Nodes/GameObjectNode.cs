/*
 * Draws one sprite cut from a shared game-object sheet, which setup(file, index) picks through
 * TextureLibrary.GameObjects, with its own anchor, crop, flip, height lift and texture override.
 * setup(file, index) must run before drawing, because it fills the source rectangles, the sheet
 * index and the anchor. draw combines the parent's position, rotation, scale and alpha with the
 * node's own and snaps scale and position to whole pixels. It then skips sprites lying well off
 * screen, draws the main frame and an optional companion frame, and passes on to the base draw.
 */
using FensaLia.Main.Engine.Textures;
using System;
using Microsoft.Xna.Framework;
 using Microsoft.Xna.Framework.Graphics;

 namespace FensaLia.Main.Engine.Nodes
{
    public class GameObjectNode : Node
    {
        /// <summary>
        /// Lifts the drawn sprite by half this value, in parent-scaled units, without changing
        /// position itself.
        /// </summary>
        public float height;

        protected int sheetIndex;

        private Rectangle _src;

        /// <summary>
        /// Companion frame drawn next to the main one; an X of -1 means there is none.
        /// </summary>
        public Rectangle src_alt;

        public bool reverse;

        /// <summary>
        /// Sub-rectangle of the frame, relative to its top-left corner, that is actually drawn and
        /// hit-tested.
        /// </summary>
        public Rectangle crop;

        public int yOffset;

        /// <summary>
        /// Fraction of the frame size where the sprite is anchored; (0.5, 0.5) puts position at the
        /// frame centre.
        /// </summary>
        public Vector2 anchorPoint;

        public Vector2 drawOffset;

        /// <summary>
        /// Setting src always resets crop to the whole new frame, so any crop must be set after
        /// src.
        /// </summary>
        public Rectangle src { get => _src; set { _src = value; crop = new Rectangle(0, 0, src.Width, src.Height); } }

        public Vector2 size { get => new Vector2(src.Width * scale.X, src.Height * scale.Y); }

        private string file;

        private int index;

        /// <summary>
        /// When set, replaces the sheet texture for the main frame only; the companion frame still
        /// comes from the sheet.
        /// </summary>
        public Texture2D alt;

        /// <summary>
        /// Skips only this sprite; children are still drawn through base.draw.
        /// </summary>
        public bool skipDraw;

        public GameObjectNode()
        {
            
        }

        public void setup(string file, int index)
        {
            this.file = file;
            this.index = index;
            Tuple<Rectangle, Rectangle> srcs = TextureLibrary.GameObjects.sprite(file, index, out sheetIndex);
            src = srcs.Item1;
            src_alt = srcs.Item2;
            anchorPoint = new Vector2(0.5f);
            crop = new Rectangle(0, 0, src.Width, src.Height);
        }

        public override void setup()
        {
            base.setup();
        }

        public override void dispose()
        {
            base.dispose();
            alt = null;
        }

        public override void draw(SpriteBatch spriteBatch, Vector2 currentPosition, float currentRotation, Vector2 currentScale, float currentAlpha)
        {
            if(hidden || TextureLibrary.GameObjects.sheets[0] == null) { 
                return;
            }
            if (!skipDraw)
            {
                // Offset in frame pixels, scaled later; a 32x48 frame at anchor (0.5, 0.5) gives
                // (16, 24).
                drawOffset = new Vector2(anchorPoint.X * src.Width, anchorPoint.Y * src.Height);
                Vector2 scale = currentScale * this.scale;
                scale = new Vector2(roundScale(scale.X, src.Width), roundScale(scale.Y, src.Height));
                Color mod = color * (currentAlpha * alpha);
                float rotation = currentRotation + this.rotation;
                Vector2 pos;
                if (rotation != 0)
                {
                    // With rotation, the node's own position turns with the parent's rotation
                    // while the anchor offset turns with the combined rotation, so the sprite
                    // pivots around its anchor.
                    pos = currentPosition + rotatePos(currentRotation, new Vector2(position.X, position.Y - height / 2) * currentScale) - rotatePos(currentRotation + this.rotation, drawOffset * scale);
                }
                else
                {
                    pos = currentPosition + new Vector2(position.X, position.Y - height / 2) * currentScale - drawOffset * scale;
                }
                // Adding 0.5 before the int cast rounds positive coordinates to the nearest pixel;
                // yOffset, scaled vertically, is folded in with the vertical rounding.
                pos = new Vector2((int)(pos.X + 0.5f), (int)(pos.Y + 0.5f + yOffset * scale.Y));
                float w = src.Width * scale.X;
                float h = src.Height * scale.Y;
                // Sprites lying more than a full sprite width or height off screen are culled;
                // this return also skips base.draw, so the children of a culled node are not
                // drawn.
                if (pos.X < -w || pos.Y < -h || pos.X > MainGame.ScreenSize.X + w || pos.Y > MainGame.ScreenSize.Y + h)
                {
                    return;
                }
                Rectangle rec = new Rectangle(src.X + crop.X, src.Y + crop.Y, crop.Width, crop.Height);
                spriteBatch.Draw(
                    alt == null ?
                        TextureLibrary.GameObjects.sheets[sheetIndex] :
                        alt,
                    pos,
                    rec,
                    mod,
                    rotation,
                    Vector2.Zero,
                    scale,
                    reverse ? SpriteEffects.FlipHorizontally : SpriteEffects.None,
                    0
                );
                if (src_alt.X != -1)
                {
                    Rectangle rec2 = new Rectangle(src_alt.X + crop.X, src_alt.Y + crop.Y, crop.Width, crop.Height);
                    spriteBatch.Draw(
                        TextureLibrary.GameObjects.sheets[this.sheetIndex],
                        pos + new Vector2((float)(reverse ? -(int)(src_alt.Width * scale.X) : (int)(src.Width * scale.X)), 0),
                        rec2,
                        mod,
                        rotation,
                        Vector2.Zero,
                        scale,
                        reverse ? SpriteEffects.FlipHorizontally : SpriteEffects.None,
                        0
                    );
                }
            }
            base.draw(spriteBatch, currentPosition, currentRotation, currentScale, currentAlpha);
        }

        public void drawBlend(SpriteBatch spriteBatch, Vector2 currentPosition, float currentRotation, Vector2 currentScale, float currentAlpha)
        {
            
        }

        /// <summary>
        /// Snaps a scale to a multiple of 1/texSize after adding two pixels, so the drawn size is a
        /// whole pixel count: scale 1.5 on a 10-pixel frame gives (int)(15 + 2) / 10 = 1.7, drawn
        /// 17 pixels wide.
        /// </summary>
        protected float roundScale(float scale, int texSize)
        {
            float dif = 1f / texSize;
            return ((int)(scale / dif + 2f)) * dif;
        }

        public override bool contains(Vector2 point)
        {
            // Tests against the local position and scale only, ignoring parent transforms and
            // rotation; points on the edges count as outside.
            Vector2 s = new Vector2(crop.Width, crop.Height) * scale;
            // Top-left corner of the cropped area: the anchor shift uses the cropped size, and the
            // crop origin is added back in.
            Vector2 p = position - anchorPoint * s + new Vector2(crop.X, crop.Y) * scale;
            if(point.X > p.X && point.X < p.X + s.X && point.Y > p.Y && point.Y < p.Y + s.Y)
            {
                return true;
            }
            return false;
        }
    }
}
