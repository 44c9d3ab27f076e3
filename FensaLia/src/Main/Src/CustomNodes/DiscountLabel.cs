/*
 * Shows a price as a currency icon, a number and an optional red discount note, laid out left to
 * right. Setting value rewrites the number and moves the note so it stays just after it. The
 * static animate builds an action that counts value from one number to another over a duration,
 * for use on a DiscountLabel.
 */
using System.Linq;
using FensaLia.Main.Engine;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine.Actions;
using FensaLia.Networking.Packets;
using Microsoft.Xna.Framework;
using FensaLia.Main.Engine.Textures;

namespace FensaLia.Main.Src.CustomNodes
{
    public class DiscountLabel : Node
    {
        private LabelNode _lbl;
        private LabelNode _discount;
        private SpriteNode _img;

        /// <summary>
        /// Setting this moves the discount note as well, because the number's width changes with
        /// its digit count.
        /// </summary>
        public int value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                _lbl.text = _value.ToString();
                _discount.position.X = _lbl.position.X + _lbl.size.X + (_img.size.X * 0.2f);
            }
        }

        private int _value;

        public DiscountLabel(float height, bool gold, int discount)
        {
            _img = new SpriteNode((gold) ? TextureLibrary.gold : TextureLibrary.glory);
            // The icon is sized to 90% of the given height.
            _img.scale = new Vector2(height / _img.texture.Height) * 0.9f;
            _img.anchorPoint = new Vector2(0, 0.5f);
            addChild(_img);

            _lbl = new LabelNode();
            _lbl.bold = true;
            _lbl.textSize = height;
            _lbl.hAlign = HorizontalAlignment.Left;
            _lbl.position.X = _img.size.X * 1.2f;
            addChild(_lbl);

            bool showExtra = false;
            // A discount of 100 or more marks a bonus rather than a reduction. For example, 125
            // becomes "25% Extra", 20 stays "20% Off", and exactly 100 leaves 0, so no note is
            // shown.
            if (discount >= 100)
            {
                showExtra = true;
                discount -= 100;
            }

            _discount = new LabelNode();
            _discount.bold = true;
            _discount.textSize = height;
            _discount.hAlign = HorizontalAlignment.Left;
            _discount.position.X = _lbl.position.X + _lbl.size.X + (_img.size.X * 0.2f);
            _discount.color = Color.Red;
            // With a discount of zero or less the note keeps no text, but it is still added, so
            // later repositioning has a node to move.
            if (discount > 0)
            {
                _discount.text = discount + "% " + ((showExtra) ? "Extra" : "Off");
            }
            addChild(_discount);
        }

        public Vector2 size
        {
            get
            {
                // The 1.4 icon widths cover the icon plus the 1.2-width gap before the number and
                // the 0.2-width gap before the note.
                return new Vector2((_img.size.X * 1.4f) + _lbl.size.X + _discount.size.X, _lbl.size.Y);
            }
        }

        public static GAction animate(int from, int to, float duration)
        {
            return new GAction(new RunAction((Node n, float step) =>
            {
                // The cast is to DiscountLabel, so running this action on a node of any other type
                // leaves l null.
                DiscountLabel l = n as DiscountLabel;

                // step is compared against duration as elapsed time. For example, from 0 to 100
                // over 2 with step 0.5, the ratio is 0.25 and value becomes 25.
                float ratio = step / duration;
                if (step >= duration)
                {
                    l.value = to;
                }
                else
                {
                    l.value = from + (int)((to - from) * ratio);
                }

                // Returning true once duration is reached lets the action end, after value has
                // been set exactly to the target.
                return (step >= duration);
            }), null);
        }
    }
}
