/*
 * A sprite button that shows a second sprite while held down and goes back to the first when
 * released. OnClick fires only when the release happens inside the button. While the mouse is over
 * it, its hover text is registered with MouseInfo; the text is removed again on exit.
 */
namespace FensaLia.Darza.Game.UI
{
    using Data;
    using Graphics;
    using Nodes;
    using System.Diagnostics.CodeAnalysis;
    using FensaLia;
    using FensaLia.Darza.Game.UI.Desktop;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input.Touch;

    public class ClickableButton : SpriteNode
    {
        public delegate void Clicked();

        private readonly Sprite _sprite1;
        private readonly Sprite _sprite2;
        /// <summary>
        /// The same string is passed to both AddText and RemoveText, so entering and exiting stay
        /// paired.
        /// </summary>
        private readonly string _mouseText;

        /// <summary>
        /// Optional handler; if it is null, a release inside the button only restores the sprite.
        /// </summary>
        public Clicked OnClick;

        public ClickableButton(Sprite sprite1, Sprite sprite2, [NotNull] string mouseText)
            : base(sprite1)
        {
            this._sprite1 = sprite1;
            this._sprite2 = sprite2;
            this._mouseText = mouseText;

            this.Touchable = true;
            this.TouchColorShift = true;
        }

        public override void TouchBegan(TouchLocation touch)
        {
            base.TouchBegan(touch);

            this.SetSprite(this._sprite2, true);
        }

        public override void TouchEnded(TouchLocation touch, bool contains)
        {
            base.TouchEnded(touch, contains);

            // The normal sprite comes back on every release, inside or outside, before the click
            // check.
            this.SetSprite(this._sprite1, true);

            if (contains && this.OnClick != null)
            {
                this.OnClick();
            }
        }

        public override void MouseEntered()
        {
            base.MouseEntered();

            MouseInfo.AddText(this._mouseText);
        }

        public override void MouseExited()
        {
            base.MouseExited();

            MouseInfo.RemoveText(this._mouseText);
        }
    }
}
