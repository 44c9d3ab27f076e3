/*
 * A map tile built from a TileStruct: it copies the walking properties, picks a random atlas index
 * and keeps nine blend flags set by compareTo against its neighbours. draw renders the tile from
 * the shared tile atlas with its scale snapped to eighths and its position rounded to whole
 * pixels, skipping tiles well off screen. drawBlend then, for each set flag, sets the blend
 * effect's parameters and draws the tile again shifted one tile into the neighbouring cell.
 */
using FensaLia.Data;
using FensaLia.Main.Engine.Textures;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace FensaLia.Main.Engine.Nodes
{
    public class TileNode : Node
    {
        /// <summary>
        /// One flag per TileDirection, nine in all, read as a 3×3 grid row by row; a set flag makes
        /// drawBlend spread this tile into the neighbour in that direction.
        /// </summary>
        public bool[] blend;
        public int index;
        public short type;
        public bool noWalk;
        public float speed;
        public bool slides;
        public bool sinks;
        public Color tileColor;

        public TileNode(TileStruct str)
        {
            type = str.Type;
            noWalk = str.NoWalk;
            speed = (float)str.Speed;
            sinks = str.Sinks;
            slides = str.Slides;
            // Picks one of the listed atlas indices at random, so str.Random must hold at least
            // one entry.
            index = str.Random[MainGame.Rnd.Next(str.Random.Length)];
            blend = new bool[9];
            this.layer = str.Blend;
            for (int i = 0; i < blend.Length; i++)
            {
                blend[i] = false;
            }
            tileColor = str.Color;
        }

        /// <summary>
        /// Sets flags on both tiles in one call, this one for dir and the neighbour for the
        /// direction BlendedTile.opposites gives, so each adjacent pair needs comparing once.
        /// Checks run in order: no neighbour means this tile blends toward the gap; type 1059 on
        /// either side wins before layers, the neighbour's checked first; layer -1 on either side
        /// stops blending both ways; otherwise the higher layer blends over the lower, and equal
        /// layers do not blend.
        /// </summary>
        public void compareTo(TileNode o, TileDirection dir)
        {
            if (o == null)
            {
                blend[(int)dir] = true;
                return;
            }
            if (o.type == 1059)
            {
                blend[(int)dir] = false;
                o.blend[(int)BlendedTile.opposites[dir]] = true;
                return;
            }
            if (type == 1059)
            {
                blend[(int)dir] = true;
                o.blend[(int)BlendedTile.opposites[dir]] = false;
                return;
            }
            
            if (this.layer == -1 || o.layer == -1)
            {
                blend[(int)dir] = false;
                o.blend[(int)BlendedTile.opposites[dir]] = false;
                return;
            }
            if (this.layer > o.layer)
            {
                blend[(int)dir] = true;
                o.blend[(int)BlendedTile.opposites[dir]] = false;
                return;
            }
            if (o.layer > this.layer)
            {
                blend[(int)dir] = false;
                o.blend[(int)BlendedTile.opposites[dir]] = true;
                return;
            }
            blend[(int)dir] = false;
            o.blend[(int)BlendedTile.opposites[dir]] = false;
        }

        /// <summary>
        /// Maps a direction index to a 3×3 grid of offsets 8 units apart, e.g. 0 gives (-8, -8), 4
        /// gives (0, 0) and 8 gives (8, 8).
        /// </summary>
        public Vector2 offset(int dir)
        {
            
            return new Vector2(-8 + dir % 3 * 8,  -8 + dir / 3 * 8);
        }




        public override void draw(SpriteBatch spriteBatch,
                                  Vector2 currentPosition,
                                  float currentRotation,
                                  Vector2 currentScale,
                                  float currentAlpha)
        {
            if (hidden)
            {
                return;
            }
            var rect = TextureLibrary.Tiles.tile(index, TileDirection.MidCenter);
            var size = rect.Width * currentScale.X * scale.X;
            var newScale = currentScale * this.scale;
            // Snaps each axis to a multiple of 1/8 through roundScale; the culling size above
            // still uses the unsnapped scale.
            newScale = new Vector2(roundScale(newScale.X, 8), roundScale(newScale.Y, 8));
            var newColor = color * (currentAlpha * alpha);
            var newRotation = currentRotation + rotation;
            var drawPos = currentPosition + rotatePos(currentRotation, position * currentScale);
            // Rounds to the nearest whole pixel for non-negative coordinates; negative ones are
            // truncated toward zero.
            drawPos = new Vector2((int)(drawPos.X + 0.5), (int)(drawPos.Y + 0.5));
            // Skips the tile when its top-left lies more than one tile width beyond any screen
            // edge.
            if (drawPos.X < -size || drawPos.Y < -size || drawPos.X > (MainGame.ScreenSize.X + size) || drawPos.Y > (MainGame.ScreenSize.Y + size))
            {
                return;
            }
            // Draws only this tile; base.draw is not called.
            spriteBatch.Draw(TextureLibrary.Tiles.root,
                drawPos,
                rect,
                newColor,
                         newRotation,
                         Vector2.Zero, newScale,
                         SpriteEffects.None, 0);
        }

        public void drawBlend(SpriteBatch spriteBatch,
                         Vector2 currentPosition,
                         float currentRotation,
                         Vector2 currentScale,
                         float currentAlpha)
        {
            if (hidden)
            {
                return;
            }

            var rect = TextureLibrary.Tiles.tile(index, TileDirection.MidCenter);
            var newScale = currentScale * this.scale;
            newScale = new Vector2(roundScale(newScale.X, 8), roundScale(newScale.Y, 8));
            var size = rect.Width * newScale.X;
            var newColor = color * (currentAlpha * alpha);
            var newRotation = currentRotation + rotation;
            var drawPos = currentPosition + rotatePos(currentRotation, position * currentScale);
            drawPos = new Vector2((int)(drawPos.X + 0.5), (int)(drawPos.Y + 0.5));
            if (drawPos.X < -size || drawPos.Y < -size ||
                drawPos.X > (MainGame.ScreenSize.X + size) || drawPos.Y > (MainGame.ScreenSize.Y + size))
            {
                return;
            }


            // For each set flag the effect gets this tile's place and size in the atlas as
            // fractions, a size of one third, and a start cell of (i % 3, i / 3) / 3, e.g. i = 5
            // gives (2/3, 1/3).
            for (int i = 0; i < blend.Length; i++)
            {
                if (!blend[i])
                    continue;
                MainGame.tileBlendEffect.Parameters["posInTexture"].SetValue(TextureLibrary.Tiles.posInRoot(rect));
                MainGame.tileBlendEffect.Parameters["tileSize"].SetValue(new Vector2(rect.Width) / TextureLibrary.Tiles.rootSize);
                MainGame.tileBlendEffect.Parameters["size"].SetValue(1 / 3f);
                var start = new Vector2(i % 3, i / 3) / 3f;
                MainGame.tileBlendEffect.Parameters["start"].SetValue(start);
                var v = BlendedTile.directionVector((TileDirection)i);
                // The whole tile rect is drawn shifted by directionVector times the tile's pixel
                // size, truncated to whole pixels, so it lands in the neighbouring cell.
                spriteBatch.Draw(TextureLibrary.Tiles.root,
                                 drawPos + v * new Vector2((int)size),
                         rect,
                         newColor,
                         newRotation,
                         Vector2.Zero, newScale,
                         SpriteEffects.None, 0);
            }
        }

        /// <summary>
        /// Counts steps of 1/texSize and rounds up unless the value is under 0.1 step above a whole
        /// step; e.g. with 8, 1.03 gives (int)(8.24 + 0.9) = 9, so 1.125, while 1.01 gives
        /// (int)8.98 = 8, so 1.0.
        /// </summary>
        private float roundScale(float scale, int texSize)
        {
            float texScale = 1f / (texSize);
            return (int)(scale / texScale + 0.9f) * texScale;
        }



    }
}
