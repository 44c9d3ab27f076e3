/*
 * Draws an inventory item as a game object. A blank item appears as a shrunken grey placeholder,
 * chosen by slot type from the placeholder sheet. An item whose description is a TextileStruct is
 * drawn through the masked-sprite path with its textile index. The scale setter keeps the
 * requested scale in _scale and applies a 0.7 shrink to blank items. setItem swaps the item,
 * adjusting the colour, texture source, mask and count label. A count label appears in the
 * bottom-right corner when the item's Count is nonzero.
 */
using System;
using System.Linq;
using FensaLia.Main.Src.GameObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FensaLia.Main.Engine.Textures;
using FensaLia.Data;
using FensaLia.Main.Engine.Nodes;

namespace FensaLia.Main.Src.CustomNodes
{
    public class ItemNode : GameObject
    {
        public Item i;
        public SlotType type;

        /// <summary>
        /// The getter returns the displayed (possibly shrunk) scale, while the requested scale is
        /// stored in _scale for setItem to reuse.
        /// </summary>
        public override Vector2 scale
        {
            get
            {
                return base.scale;
            }
            set
            {
                _scale = value;
                // i must already be set when this setter runs, because it reads i.IsBlank.
                base.scale = value * ((i.IsBlank) ? 0.7f : 1);
            }
        }

        private Vector2 _scale = Vector2.One;
        private string file = "";
        private int _maskIndex = -1;

        private LabelNode _count;

        public ItemNode(Item i, SlotType type = SlotType.generic)
        {
            this.i = i;
            this.type = type;

            proccessDesc(i.Struct);
            updateCount();
        }

        public override void proccessDesc(ObjStruct desc)
        {
            base.proccessDesc(desc);

            if (i.IsBlank)
            {
                color = Color.Gray;
                alt = TextureLibrary.Placeholders;
                src = placeholderRect();
                // Assigning through the setter stores the current displayed scale in _scale and
                // multiplies the displayed scale by 0.7.
                scale = scale;

                _maskIndex = -1;
                file = "";
            }

            // This runs for blank items too, so the mask and file set here replace those from the
            // blank branch.
            if (desc is TextileStruct)
            {
                _maskIndex = (desc as TextileStruct).Textile;
            }
            else
            {
                _maskIndex = -1;
            }
            file = desc.File;
        }

        /// <summary>
        /// Left empty, so this item's layer is not changed from a y position.
        /// </summary>
        public override void setLayer(float y)
        {
            
        }

        public void setItem(Item i)
        {
            // Only a different item triggers the rebuild. Reapplying an equal item changes nothing
            // but the blank placeholder below.
            if (!this.i.IsEqual(i))
            {
                if (i.IsBlank)
                {
                    color = Color.Gray;
                    alt = TextureLibrary.Placeholders;
                    src = placeholderRect();
                    base.scale = _scale * 0.7f;
                    _maskIndex = -1;
                    file = "";
                }
                else
                {
                    color = Color.White;
                    alt = null;
                    base.scale = _scale;
                    ItemStruct temp = i.Struct;
                    // Looks up the sprite rectangle and writes the sheet it lives on into
                    // sheetIndex.
                    src = TextureLibrary.GameObjects.sprite(temp.File, temp.Index,
                        out sheetIndex).Item1;

                    if (temp is TextileStruct)
                    {
                        _maskIndex = (temp as TextileStruct).Textile;
                    }
                    else
                    {
                        _maskIndex = -1;
                    }
                    file = temp.File;
                }

                this.i = i;
                updateCount();
            }

            // Runs even when the item is unchanged, so the placeholder follows a change to the
            // public type field.
            if (i.IsBlank)
            {
                src = placeholderRect();
                _maskIndex = -1;
            }
        }

        private void updateCount()
        {
            // A Count of 0 means no label. The label is only created when needed and is disposed
            // when the count drops back to 0.
            if (_count == null && i.Count == 0)
            {
                return;
            }

            if (i.Count == 0 && _count != null)
            {
                _count.dispose();
                _count = null;
                return;
            }

            if (_count == null)
            {
                _count = new LabelNode();
                _count.outlined = true;
                _count.bold = true;
                _count.hAlign = HorizontalAlignment.Right;
                _count.vAlign = VerticalAlignment.Bottom;

                // Sized and placed from src at creation time, in the lower-right corner of the
                // sprite.
                _count.textSize = src.Height * 0.4f;
                _count.position = new Vector2(src.Width * 0.475f,
                    src.Height * 0.5f);
                addChild(_count);
            }

            // The label shows one more than Count. For example, a Count of 2 reads "x3".
            _count.text = "x" + (i.Count + 1);
        }

        private int index
        {
            get
            {
                // Maps each slot type to a cell number in the placeholder sheet. Types not listed
                // use cell 0.
                switch (type)
                {
                    case SlotType.generic:
                        return 19;
                    case SlotType.nexus:
                        return 0;
                    case SlotType.potion:
                        return 1;
                    case SlotType.talisman:
                        return 2;
                    case SlotType.accessory:
                        return 3;
                    case SlotType.armor:
                        return 4;
                    case SlotType.axe:
                        return 5;
                    case SlotType.bow:
                        return 6;
                    case SlotType.cape:
                        return 7;
                    case SlotType.dagger:
                        return 8;
                    case SlotType.lightarmor:
                        return 9;
                    case SlotType.quiver:
                        return 10;
                    case SlotType.robe:
                        return 11;
                    case SlotType.spell:
                        return 12;
                    case SlotType.staff:
                        return 13;
                    case SlotType.settings:
                        return 14;
                    case SlotType.challenges:
                        return 15;
                    case SlotType.whip:
                        return 16;
                    case SlotType.mask:
                        return 17;
                    case SlotType.mortar:
                        return 18;
                    default:
                        return 0;
                }
            }
        }

        private Rectangle placeholderRect()
        {
            int ind = index;

            // The sheet is read as 10 columns of 40-pixel cells. For example, generic uses cell
            // 19, which is column 9, row 1, giving (360, 40).
            return new Rectangle(ind % 10 * 40, ind / 10 * 40, 40, 40);
        }

        public override void draw(SpriteBatch spriteBatch, Vector2 currentPosition, float currentRotation, Vector2 currentScale, float currentAlpha)
        {
            // Nothing is drawn, children included, until the first game-object sheet is loaded.
            if (hidden || TextureLibrary.GameObjects.sheets[0] == null) return;

            if (_maskIndex >= 0)
            {
                // The masked path repeats the position, rotation and scale maths itself, because
                // it draws through DrawMaskedSprite instead of the base sprite draw.
                drawOffset = new Vector2(anchorPoint.X * src.Width, anchorPoint.Y * src.Height);
                Vector2 net_scale = currentScale * scale;
                net_scale = new Vector2(roundScale(net_scale.X, src.Width), roundScale(net_scale.Y, src.Height));
                Color draw_color = color;
                float draw_rotation = currentRotation + rotation;
                Vector2 draw_position = currentPosition + rotatePos(currentRotation, new Vector2(position.X, position.Y - height / 2) * currentScale) - rotatePos(currentRotation + rotation, drawOffset * net_scale);
                // Rounds to whole pixels after adding 0.5, and applies yOffset scaled by the
                // vertical scale.
                draw_position = new Vector2((int)(draw_position.X + 0.5f), (int)(draw_position.Y + 0.5f + yOffset * net_scale.Y));
                // Bound checking to reduce GPU work
                float w = ((float)src.Width) * net_scale.X;
                float h = ((float)src.Height) * net_scale.Y;
                // When the sprite lies more than one full sprite size off any screen edge, the
                // method returns here, so base.draw and the count label are skipped too.
                if (draw_position.X < -w || draw_position.Y < -h || draw_position.X > MainGame.ScreenSize.X + w || draw_position.Y > MainGame.ScreenSize.Y + h) return;

                Rectangle src_i_crop = new Rectangle(src.X + crop.X, src.Y + crop.Y, crop.Width, crop.Height);
                Rectangle src_alt_crop = src_alt;
                // An alternate source with X of -1 is passed through uncropped.
                if (src_alt_crop.X != -1)
                {
                    src_alt_crop = new Rectangle(src_alt.X + crop.X, src_alt.Y + crop.Y, crop.Width, crop.Height);
                }

                TextureLibrary.DrawMaskedSprite(spriteBatch, file, src_i_crop, src_alt_crop, _maskIndex, -1, alt,
                    draw_position, draw_rotation, net_scale, draw_color, reverse, currentAlpha * alpha);
                // skipDraw is set true after the masked draw and false otherwise, and base.draw is
                // called in both cases.
                skipDraw = true;
            }
            else
            {
                skipDraw = false;
            }

            base.draw(spriteBatch, currentPosition, currentRotation, currentScale, currentAlpha);
        }
    }
}
