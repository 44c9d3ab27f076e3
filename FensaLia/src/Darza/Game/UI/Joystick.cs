/*
 * Implements a floating on-screen joystick. The first touch on the node sets an anchor, and moving
 * that touch updates Angle, DistancePercent and Distanced for callers to read, while ActiveChanged
 * reports press and release. Only one touch id is followed at a time. Two sprites, a ring at the
 * anchor and a smaller knob that follows the finger, are shown only when the DrawJoysticks option
 * is on. SetJoystickScale combines a scale passed in from outside with the ring's grow animation.
 */
using System;
using System.Linq;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using static FensaLia.Data.TextureManager;

namespace FensaLia.Darza.Game.UI
{
    public class Joystick : Node
    {
        public bool Active;
        public Action<bool> ActiveChanged;
        public float Angle;
        public bool Distanced;
        public float DistancePercent;
        readonly SpriteNode _anchorSprite;
        readonly Option _drawJoysticks;
        readonly SpriteNode _fingerSprite;
        float _spriteScale;
        Vector2 _anchor;
        /// <summary>
        /// -1 means no touch is being tracked; any other value is the id of the touch driving the
        /// joystick.
        /// </summary>
        int _touchId = -1;
        Vector2 _vector;

        public Joystick(Vector2 size, Color color)
        {
            Touchable = true;
            SortFunction = SortFunction.AddOrder;
            _drawJoysticks = Prefs.LoadOption(Options.DrawJoysticks);
            // The knob is 7.5% of the given height and the ring 2.25 times that: a height of 800
            // gives a 60-unit knob and a 135-unit ring.
            Vector2 jSize = new Vector2(size.Y * 0.075f);
            _anchorSprite = new SpriteNode(LocalTextures.UI, LocalSprites.Joystick);
            _anchorSprite.ParentAnchor = new Vector2(0f, 0f);
            _anchorSprite.Size = jSize * 2.25f;
            _anchorSprite.Hidden = true;
            _anchorSprite.Color = color;
            _anchorSprite.Alpha = 0.66f;
            _anchorSprite.Scale = new Vector3(0.2f);
            AddChild(_anchorSprite);

            _fingerSprite = new SpriteNode(LocalTextures.UI, LocalSprites.Joystick);
            _fingerSprite.ParentAnchor = new Vector2(0f, 0f);
            _fingerSprite.Size = jSize;
            _fingerSprite.Hidden = true;
            _fingerSprite.Color = color;
            _fingerSprite.Scale = new Vector3(0.2f);
            AddChild(_fingerSprite);
            Size = size;
        }

        public override void TouchBegan(TouchLocation touch)
        {
            base.TouchBegan(touch);
            // A second finger is ignored while one is already steering.
            if (_touchId != -1)
                return;
            bool hidden = !_drawJoysticks.GetValue<bool>();
            _touchId = touch.Id;
            _anchor = touch.Position;
            // Subtracting the node's Position converts the touch point into the node's own
            // coordinates, where the sprites are placed.
            _anchorSprite.Position = new Vector3(_anchor.X, _anchor.Y, 0) - Position;
            _anchorSprite.Hidden = hidden;
            _fingerSprite.Position = new Vector3(_anchor.X, _anchor.Y, 0) - Position;
            _fingerSprite.Hidden = hidden;
            Active = true;
            ActiveChanged?.Invoke(true);
            Distanced = false;
            if (!hidden)
            {
                _anchorSprite.RemoveAllActions();
                // The ring grows to scale 1, and the callback copies each step into _spriteScale
                // so that SetJoystickScale follows the animation.
                _anchorSprite.RunAction(NodeAction.ScaleTo(1f, JalbeVia.Structures.StepModifier.EaseOut, 0.1f,
                    s => _spriteScale = s));
                _anchorSprite.RunAction(NodeAction.FadeIn(0.2f, JalbeVia.Structures.StepModifier.EaseOut, 0.66f));
                _fingerSprite.RemoveAllActions();
                _fingerSprite.RunAction(NodeAction.FadeIn(0.2f, JalbeVia.Structures.StepModifier.EaseOut, 1f));
            }
            else
            {
                _anchorSprite.RemoveAllActions();
                // With the sprites hidden there is no animation, so the scale is set to its final
                // value at once.
                _spriteScale = 1f;
                _anchorSprite.Scale = new Vector3(1f);
            }
        }

        public override void TouchMoved(TouchLocation touch)
        {
            base.TouchMoved(touch);
            if (touch.Id == _touchId)
            {
                _vector = touch.Position - _anchor;
                Vector3 sPos = new Vector3(touch.Position.X, touch.Position.Y, 0) - _anchorSprite.Position - Position;
                float len = sPos.Length();
                float aRad = _anchorSprite.ScaledSize.X * 0.5f;
                // The knob is clamped to the ring's radius. With radius 40, a finger 80 away is
                // pulled back to 40 and DistancePercent is 1, while a finger 20 away gives 0.5.
                if (len >= aRad)
                    sPos *= aRad / len;
                DistancePercent = (float)Math.Min(1, len / aRad);
                _fingerSprite.Position = sPos + _anchorSprite.Position;
                // Angle comes in radians from the raw anchor-to-finger vector and is not affected
                // by the clamp. Distanced needs more than one unit of travel.
                Angle = (float)Math.Atan2(_vector.Y, _vector.X);
                float distance = _vector.Length();
                Distanced = distance > 1f;
            }
        }

        public override void TouchEnded(TouchLocation touch, bool contains)
        {
            base.TouchEnded(touch, contains);
            if (touch.Id == _touchId)
            {
                if (!_anchorSprite.Hidden)
                {
                    _anchorSprite.RemoveAllActions();
                    _anchorSprite.RunAction(NodeAction.Sequence(
                        NodeAction.FadeOut(0.2f, JalbeVia.Structures.StepModifier.EaseIn, 0.66f, 0.6f),
                        NodeAction.RunAction(() =>
                        {
                            _anchorSprite.Hidden = true;
                        })
                    ));
                    _fingerSprite.RemoveAllActions();
                    _fingerSprite.RunAction(NodeAction.Sequence(
                        NodeAction.FadeOut(0.2f, JalbeVia.Structures.StepModifier.EaseIn, 0.66f, 1f),
                        NodeAction.RunAction(() =>
                        {
                            _fingerSprite.Hidden = true;
                        })
                    ));
                }
                // Angle and DistancePercent keep their last values after release; only Active
                // marks the joystick as idle.
                _touchId = -1;
                Active = false;
                ActiveChanged?.Invoke(false);
            }
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
        }

        public void SetJoystickScale(Vector3 scale)
        {
            _anchorSprite.Scale = scale * _spriteScale;
            _fingerSprite.Scale = scale * _spriteScale;
        }
    }
}
