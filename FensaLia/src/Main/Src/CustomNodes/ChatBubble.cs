/*
 * A hidden speech bubble that Show fills with text, sizes around the paragraph and reveals for a
 * given number of milliseconds. update counts that time down by the frame time and hides the
 * bubble once it is zero or below.
 */
using System;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine.Textures;
using Microsoft.Xna.Framework;

namespace FensaLia.Main.Src.CustomNodes {
    public class ChatBubble : Node {
        ParagraphNode _text;
        SpriteNode _bubble;

        /// <summary>
        /// Remaining display time in milliseconds; -1 keeps the bubble hidden until Show is called.
        /// </summary>
        int _time = -1;

        public ChatBubble(float width, float textSize) {
            this._text = new ParagraphNode();
            this._text.textSize = textSize;
            this._text.color = new Color(42, 42, 42);
            this._text.paragraphWidth = width;
            this._text.vAlign = VerticalAlignment.Bottom;
            this._text.bold = true;
            this._text.allowNextLineCharacter = false;
            this.addChild(this._text);

            this._bubble = new SpriteNode(TextureLibrary.chatBubble);
            this._bubble.scaleRect = new Rectangle(19, 19, 12, 12);
            this._bubble.anchorPoint = new Vector2(.5f, 1);
            this._bubble.layer = -1;

            this._bubble.position.Y -= textSize * .8f;
            this.addChild(this._bubble);

            this.hidden = true;
        }

        public void Show(String text, int time) {
            this._text.text = text;

            Vector2 size = this._text.size;

            // Padding is 1.6 text sizes wide and one text size tall, e.g. text size 20 adds 32 by
            // 20.
            this._bubble.size = new Vector2(size.X + this._text.textSize * 1.6f , size.Y + this._text.textSize * 1);

            this._time = time;
            
            this.hidden = false;
        }

        public override void update(GameTime time) {
            if(this._time > 0) {
                // A time of 0 or less passed to Show hides the bubble again on the next update.
                this._time -= time.ElapsedGameTime.Milliseconds;
            } else {
                this.hidden = true;
            }
               
        }
    }
}
