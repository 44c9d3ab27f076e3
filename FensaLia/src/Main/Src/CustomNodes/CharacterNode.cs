/*
 * Draws a character or skin sprite through a two-mask textured draw. Its description comes from
 * the item table when a skin is given and from the object table otherwise. When both masks are
 * negative the masked draw is skipped and drawing is left to the base GameObjectNode.
 */
using System;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Data;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FensaLia.Main.Engine.Textures;

namespace FensaLia.Main.Src.CustomNodes {
    public class CharacterNode : GameObjectNode {
        private string file;

        private int mask1;
        private int mask2;

        public CharacterNode(float height, short type, short skin, int mask1, int mask2) {
            this.mask1 = mask1;
            this.mask2 = mask2;

            ObjStruct desc;
            // Any positive skin overrides the type; a skin of 0 or less falls back to the object
            // description for type.
            if(skin > 0) {
                desc = DataLibrary.getItem(skin);
            } else {
                desc = DataLibrary.getObject(type);
            }

            this.file = desc.File;
            this.setup(this.file, desc.Index);
            // Scale maps the frame height to the requested height, e.g. height 60 with an 8 px
            // frame gives 7.5.
            this.scale = new Vector2(height / this.src.Height);
        }

        /// <summary>
        /// Repeats the constructor's lookup so an existing node can be given a new look and masks
        /// in place.
        /// </summary>
        public void change(float height, short type, short skin, int mask1, int mask2) {
            this.mask1 = mask1;
            this.mask2 = mask2;

            ObjStruct desc;
            if(skin > 0) {
                desc = DataLibrary.getItem(skin);
            } else {
                desc = DataLibrary.getObject(type);
            }

            this.file = desc.File;
            this.setup(this.file, desc.Index);
            this.scale = new Vector2(height / this.src.Height);
        }

        public override void draw(SpriteBatch spriteBatch, Vector2 currentPosition, float currentRotation, Vector2 currentScale, float currentAlpha) {
            if(this.hidden || TextureLibrary.GameObjects.sheets[0] == null)
                return;

            bool removeOff = this.mask1 < 0 && this.mask2 < 0;

            if(!removeOff) {
                this.drawOffset = new Vector2(this.anchorPoint.X * this.src.Width, this.anchorPoint.Y * this.src.Height);

                Vector2 size = currentScale * this.scale;
                size = new Vector2(this.roundScale(size.X, this.src.Width), this.roundScale(size.Y, this.src.Height));

                Color col = this.color;
                float rot = currentRotation + this.rotation;

                Vector2 pos = currentPosition + rotatePos(currentRotation, new Vector2(position.X, position.Y - height / 2) * currentScale) - this.rotatePos(currentRotation + this.rotation, this.drawOffset * size);
                // Adding .5 before the int cast rounds non-negative positions to whole pixels, and
                // the y offset is scaled along with the sprite.
                pos = new Vector2((int)(pos.X + .5), (int)(pos.Y + .5 + this.yOffset * size.Y));

                float wid = this.src.Width * size.X;
                float hgt = this.src.Height * size.Y;

                // Skips the draw when the sprite lies more than its own drawn size beyond any
                // screen edge.
                if(pos.X < -wid || pos.Y < -hgt || pos.X > MainGame.ScreenSize.X + wid || pos.Y > MainGame.ScreenSize.Y + hgt)
                    return;

                Rectangle src = new Rectangle(this.src.X + this.crop.X, this.src.Y + this.crop.Y, this.crop.Width, this.crop.Height);
                Rectangle src_alt = this.src_alt;

                TextureLibrary.DrawMaskedSprite(spriteBatch, this.file, src, src_alt, this.mask1, this.mask2, this.alt, pos, rot, size, col, this.reverse, currentAlpha * this.alpha);
            }

            // skipDraw is true when the masked draw above ran and false when both masks are
            // negative; base.draw is called in both cases.
            skipDraw = !removeOff;
            base.draw(spriteBatch, currentPosition, currentRotation, currentScale, currentAlpha);
        }
    }
}
