/*
 * Shows an integer amount beside a currency icon, with the icon pinned to the left edge and the
 * text to the right edge. The node resizes itself whenever the amount changes.
 */
using JalbeVia.Data.Items;
using JalbeVia.Structures;
using FensaLia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI
{
    public class CurrencyLabel : Node
    {
        /// <summary>
        /// Setting the value rewrites the text and recalculates Size, so the node's width follows
        /// the text's width.
        /// </summary>
        public int Value
        {
            get => _value;
            set
            {
                _value = value;
                _label.Text = value.ToString();
                Resize();
            }
        }
        private int _value;
        private readonly LabelNode _label;
        private readonly SpriteNode _sprite;

        public CurrencyLabel(float height, int value, Currency currency)
        {
            _label = new LabelNode();
            _label.Font = GameFont.Jaunt;
            _label.ScaleTo(height);
            _label.Origin = new Vector2(1, 0.5f);
            _label.ParentAnchor = new Vector2(1, 0.5f);
            _label.Text = value.ToString();
            _label.Position = new Vector3(0, -6, 0);
            _label.SampleState = SampleStates.Point;
            AddChild(_label);

            // Gold's icon is the default, and only Glory and Platinum choose their own. Any other
            // currency therefore also shows the gold icon.
            var u = FensaLia.Data.UI.Gold;
            switch (currency)
            {
                case Currency.Glory:
                    u = FensaLia.Data.UI.Glory;
                    break;
                case Currency.Platinum:
                    u = FensaLia.Data.UI.Platinum;
                    break;
            }
            _sprite = new SpriteNode(TextureManager.GetUI(u));
            _sprite.ScaleAspectHeight(height);
            _sprite.Origin = new Vector2(0, 0.5f);
            _sprite.ParentAnchor = new Vector2(0, 0.5f);
            _sprite.SampleState = SampleStates.Point;
            AddChild(_sprite);
            Resize();
        }

        /// <summary>
        /// The width is 1.25 times the icon's scaled width plus the text's scaled width, so the
        /// extra quarter of an icon forms the gap between them; the height follows the icon alone.
        /// Example: a 20-wide icon and 50-wide text give a width of 75.
        /// </summary>
        private void Resize()
        {
            Size = new Vector2(_sprite.Size.X * _sprite.Scale.X * 1.25f + _label.Size.X * _label.Scale.X,
                _sprite.Size.Y * _sprite.Scale.Y);
        }
        
        public override void Draw(GameRenderer renderer, float alpha)
        {
            base.Draw(renderer, alpha);
        }
    }
}
