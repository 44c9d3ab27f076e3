using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine.Textures;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Main.Src.CustomNodes {
    /// <summary>
    /// A rounded bubble of a fixed height centred on its position, holding a title and, when set,
    /// an image before it. The button itself takes the touches, anywhere on the bubble, and darkens
    /// while held.
    /// </summary>
    public class RoundedButton : Node {
        private Color norm = new Color(164, 164, 166);
        private Color touched = new Color(134, 134, 136);

        private float _height;
        private SpriteNode _back;
        private SpriteNode _image;
        private LabelNode _title;

        public string title {
            get {
                return this._title.text;
            } set {
                this._title.text = value;
                this.resize();
            }
        }

        public float width {
            get {
                return this._back.size.X;
            }
        }

        public RoundedButton(float height) {
            this._height = height;

            this._back = new SpriteNode(TextureLibrary.chatBubble);
            this._back.color = norm;
            // Only the middle of the bubble stretches, so the round corners keep their size.
            this._back.scaleRect = new Rectangle(19, 19, 12, 12);
            this.addChild(this._back);

            this._title = new LabelNode();
            this._title.color = new Color(75, 75, 77);
            this._title.bold = true;
            this._title.textSize = height / 2;
            this._title.layer = 1;
            this.addChild(this._title);

            this.resize();
        }

        /// <summary>
        /// Shows the image before the title, at the title's text size; null takes it away.
        /// </summary>
        public void setImage(Texture2D image) {
            if (this._image != null) {
                this._image.dispose();
                this._image = null;
            }
            if (image != null) {
                this._image = new SpriteNode(image);
                this._image.layer = 1;
                this.addChild(this._image);
            }
            this.resize();
        }

        private void resize() {
            float textSize = this._title.textSize;
            float imageWidth = 0;
            if (this._image != null) {
                this._image.size = new Vector2(textSize * this._image.texture.Width / this._image.texture.Height, textSize);
                imageWidth = this._image.size.X + textSize / 4;
            }
            // The bubble is one text size wider than what it holds, and never narrower than high.
            float contentWidth = imageWidth + this._title.size.X;
            this._back.size = new Vector2(System.Math.Max(contentWidth + textSize, this._height), this._height);

            float left = -contentWidth / 2;
            if (this._image != null)
                this._image.position = new Vector2(left + this._image.size.X / 2, 0);
            this._title.position = new Vector2(left + imageWidth + this._title.size.X / 2, 0);
        }

        public override bool contains(Vector2 point) {
            Vector2 size = this._back.size * this.scale;
            Vector2 p = this.position - size / 2;
            return point.X > p.X && point.X < p.X + size.X && point.Y > p.Y && point.Y < p.Y + size.Y;
        }

        public override void touchBegan(TouchLocation touch) {
            this._back.color = touched;
            base.touchBegan(touch);
        }

        public override void touchEnded(TouchLocation touch, bool contains) {
            this._back.color = norm;
            base.touchEnded(touch, contains);
        }
    }
}
