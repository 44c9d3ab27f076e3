/*
 * Builds one option-menu row that pairs a left-aligned name label with a right-aligned button that
 * runs an action supplied by the caller. The row takes the full view size. The button is 80% of
 * the row height tall and 2.2 times that height wide. The action fires only when a touch ends
 * inside the button.
 */
using System;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI.Menus.OptionMenu.Components
{
    public class ClickableOption : Node
    {
        private readonly ClickableBackground _clickableBackground;

        public ClickableOption(string name, string buttonText, Vector2 viewSize, Action onClick)
        {
            Size = viewSize;

            var nameLabel = new LabelNode
            {
                Font = GameFont.Jaunt32,
                Bold = true,
                Outlined = true,
            };
            // Name text is scaled to 55% of the row height on mobile and to 40% elsewhere, so a
            // 100-unit row gives a scale of 55 or 40.
            nameLabel.ScaleTo(viewSize.Y * (DarzaWindow.IsMobile ? 0.55f : 0.4f));
            nameLabel.Origin = new Vector2(0, 0.5f);
            nameLabel.ParentAnchor = new Vector2(0.05f, 0.5f);
            nameLabel.Text = name;
            nameLabel.Position = new Vector3(0, -3f, 0);
            nameLabel.SampleState = SampleStates.Point;
            AddChild(nameLabel);

            _clickableBackground = new ClickableBackground(buttonText, viewSize.Y * 0.8f)
            {
                ParentAnchor = new Vector2(0.95f, 0.5f),
                Origin = new Vector2(1f, 0.5f),
                OnClick = onClick
            };
            AddChild(_clickableBackground);
        }

        /// <summary>
        /// A tinted, touchable nine-slice button drawn from the chat background sprite, with
        /// Rectangle(16, 16, 5, 5) handed to the base constructor. Its caption is scaled to half
        /// the button height.
        /// </summary>
        public class ClickableBackground : Sprite9SliceNode
        {
            private readonly LabelNode _label;
            public Action OnClick;

            public ClickableBackground(string buttonText, float height) :
                base(TextureManager.LocalTextures.UI,
                    TextureManager.LocalSprites.Chat_Background,
                    new Rectangle(16, 16, 5, 5))
            {
                Size = new Vector2(height * 2.2f, height);
                Touchable = true;

                TouchColorShift = true;
                Color = new Color(0.7f, 0.7f, 0.7f, 1f);


                _label = new LabelNode
                {
                    Font = GameFont.Jaunt32,
                    SampleState = SampleStates.Point,
                };
                _label.ScaleTo(height * 0.5f);
                _label.Position = new Vector3(0, -4, 0);
                _label.Text = buttonText;
                AddChild(_label);
            }


            /// <summary>
            /// The base handler runs first. OnClick is then invoked only when contains is true, so
            /// a touch that ends outside the button does nothing, and a null OnClick is skipped.
            /// </summary>
            public override void TouchEnded(TouchLocation touch, bool contains)
            {
                base.TouchEnded(touch, contains);

                if (!contains)
                {
                    return;
                }        
                OnClick?.Invoke();
            }
        }
    }
}
