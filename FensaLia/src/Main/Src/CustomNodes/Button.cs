/*
 * A text button whose bubble sprite is resized to fit its label and turns darker while pressed;
 * the supplied action runs only when the touch ends inside it.
 */
using System;
using FensaLia.Main.Engine.Nodes;
using Microsoft.Xna.Framework;
using FensaLia.Main.Engine.Textures;

namespace FensaLia.Main.Src.CustomNodes {
    public class Button : Node {
        private Color norm = new Color(164, 164, 166);
        private Color touched = new Color(134, 134, 136);

        private SpriteNode _sprite;
        private LabelNode _text;

        public string text {
            get {
                return this._text.text;
            } set {
                this._text.text = value;
                this.resize();
            }
        }

        private Vector2 _anchorPoint = new Vector2(.5f);
        /// <summary>
        /// Hides the base anchor point; here the value only shifts the sprite and label inside this
        /// node, through resize.
        /// </summary>
        public new Vector2 anchorPoint {
            get {
                return this._anchorPoint;
            } set {
                this._anchorPoint = value;
                this.resize();
            }
        }

        public Button(string text, float height, Action onTouch) {
            this._sprite = new SpriteNode(TextureLibrary.chatBubble);
            this._sprite.touchable = true;
            this._sprite.color = norm;
            this._sprite.scaleRect = new Rectangle(19, 19, 12, 12);
            this._sprite.onTouchBegan = (n, t) => {
                this._sprite.color = touched;
            };

            this._sprite.onTouchEnd = (n, t, c) => {
                this._sprite.color = norm;

                // c tells whether the touch ended inside the sprite, so dragging off before
                // release cancels the action.
                if(c)
                    onTouch();
            };
            this.addChild(this._sprite);

            this._text = new LabelNode();
            this._text.color = new Color(75, 75, 77);
            this._text.text = text;
            this._text.bold = true;
            this._text.textSize = height / 2;
            this.addChild(this._text);

            this.resize();
        }
        private void resize() { 
            // Pads the label by one text size on each axis, e.g. a 100x20 label at text size 10
            // gives a 110x30 bubble. With anchor (0,0) the sprite sits at (55,15), so its top-left
            // is at this node's origin; with (.5,.5) it sits at zero.
            Vector2 size = new Vector2(this._text.size.X + this._text.textSize, this._text.size.Y + this._text.textSize);

            this._sprite.size = size;
            this._sprite.position = new Vector2(size.X / 2 - size.X * anchorPoint.X, size.Y / 2 - size.Y * anchorPoint.Y);
            this._text.position = this._sprite.position;
        }
    }
}
