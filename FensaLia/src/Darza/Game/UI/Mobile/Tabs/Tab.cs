/*
 * Base for side panels that slide in from the right. A tab is hidden until Open, which sizes its
 * background to Width, places it one width past its resting point and slides it in to
 * BackgroundOffset over 0.3 seconds before running the callback. Close slides the background back
 * out, hides the tab when the slide ends and then runs the callback. Subclasses supply the width,
 * the button, whether the background takes touches and hooks that are told the 0.3-second
 * duration.
 */
using System;
using JalbeVia.Structures;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI.Mobile.Tabs
{
    public abstract class Tab : Node
    {
        protected SpriteNode _background;
        public abstract float Width { get; }
        public abstract float ButtonScale { get; }
        /// <summary>
        /// This is the background's resting X when open, and it is read only by Open and Close.
        /// </summary>
        public float BackgroundOffset;

        protected abstract bool BackgroundTouchable { get; }
        protected abstract void OnOpen(float time);
        protected abstract void OnClose(float time);

        public abstract Node CreateButton();

        protected Tab(Vector2 screenSize)
        {
            Size.Y = screenSize.Y;
            ParentAnchor = new Vector2(1, .5f);
            Origin = new Vector2(1f, .5f);

            _background = new SpriteNode(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Fade_Linear);
            _background.SampleState = SampleStates.Point;
            _background.Origin = new Vector2(1f, .5f);
            _background.ParentAnchor = new Vector2(1, .5f);

            AddChild(_background);
            Hidden = true;
        }

        public void Open(Action callback)
        {
            Hidden = false;
            _background.Touchable = BackgroundTouchable;
            _background.Size = new Vector2(Width, Size.Y * 1.05f);
            // Origin and anchor are both the right edge, so X 0 is the resting point. For example,
            // with Width 400 and offset 0 the slide runs from 400 to 0.
            _background.Position.X = Width + BackgroundOffset;
            _background.RunAction(NodeAction.Sequence(NodeAction.MoveXTo(BackgroundOffset, StepModifier.SmoothStop, .3f), NodeAction.RunAction(callback)));
            OnOpen(.3f);
        }

        public void Close(Action callback)
        {
            // The slide-out distance uses the background's current width, which Open set to Width.
            _background.RunAction(NodeAction.Sequence(NodeAction.MoveXTo(_background.Size.X + BackgroundOffset, StepModifier.SmoothStop, .3f), NodeAction.RunAction(() =>
            {
                // Hiding waits until the slide finishes, so the exit animation stays visible.
                CloseFinished();
                callback();
            })));
            // The subclass hook runs at once, in parallel with the slide, with the same duration.
            OnClose(.3f);
        }

        private void CloseFinished()
        {
            Hidden = true;
        }

        public override void Update(ClientTime time)
        {
            base.Update(time);
        }

        public void SetBackgroundOffset(float offset)
        {
            BackgroundOffset = offset;
        }
    }
}
