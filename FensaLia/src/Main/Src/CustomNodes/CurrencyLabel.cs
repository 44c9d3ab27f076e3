/*
 * Shows a gold or glory icon followed by a number, plus an action factory that counts that number
 * from one value to another over time.
 */
using FensaLia.Main.Engine.Nodes;
using Microsoft.Xna.Framework;
using FensaLia.Main.Engine.Actions;
using FensaLia.Main.Engine.Textures;

namespace FensaLia.Main.Src.CustomNodes {
    public class CurrencyLabel : Node {
        SpriteNode _img;
        LabelNode _lbl;

        public Vector2 size { get {
                // Width covers the icon, a 20% gap after it and the label, which matches where the
                // label is placed.
                return new Vector2(this._img.size.X * 1.2f + this._lbl.size.X, this._lbl.size.Y);
            } }

        private int _value;
        public int value {
            get {
                return this._value;
            } set {
                this._value = value;
                this._lbl.text = this._value.ToString();
            }
        }

        public CurrencyLabel(float height, bool gold) {
            this._img = new SpriteNode(gold ? TextureLibrary.gold : TextureLibrary.glory);
            this._img.scale = new Vector2(height / this._img.texture.Height) * .9f;
            this._img.anchorPoint = new Vector2(0, .5f);
            this.addChild(this._img);

            this._lbl = new LabelNode();
            this._lbl.bold = true;
            this._lbl.textSize = height;
            this._lbl.hAlign = HorizontalAlignment.Left;
            this._lbl.position.X = this._img.size.X * 1.2f;
            this.addChild(this._lbl);
        }

        /// <summary>
        /// The action interpolates linearly and truncates, e.g. 100 to 200 over 2 s shows 125 at
        /// 0.5 s. Once the duration is reached it sets the exact target and reports itself
        /// finished. It must run on a CurrencyLabel.
        /// </summary>
        public static GAction animate (int from, int to, float duration) {
            return new GAction(new RunAction((n, s) => {
                CurrencyLabel label = n as CurrencyLabel;

                float time = s / duration;

                if(s >= duration) {
                    label.value = to;
                } else {
                    label.value = from + (int)((to - from) * time);
                }

                return s >= duration;
            }), null);
        }
    }
}
