/*
 * Mobile game input. The screen is split into a left movement joystick and a right shooting
 * joystick, each 50.5% of the width, so they overlap by 1% in the middle. Update turns joystick
 * state into the inherited movement and shooting values each frame. Aim switches to a one-shot
 * targeting mode: the joysticks stop taking touches, this node takes them, and a spinning marker
 * follows the finger. On release, the world point is passed to the callback and the joysticks come
 * back.
 */
using System;
using JalbeVia.Data.Items;
using JalbeVia.Geometry;
using WelleMex.Packets.Game.Client;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI.Mobile
{
    public class MobileInput : GameInput
    {
        public bool LeftActive => _left.Active;
        public bool LeftDistanced => _left.Distanced;
        public bool RightActive => _right.Active;

        private readonly Joystick _left;
        private readonly Joystick _right;
        private readonly SpriteNode _aimAssist;
        private Action<Vector2> _aimCallback;
        /// <summary>
        /// Loaded once; its value is re-read in every LateUpdate.
        /// </summary>
        private Option joystickScale;

        public MobileInput(Scene scene)
        {
            joystickScale = Prefs.LoadOption(Options.JoystickScale);
            Size = scene.Size;
            ParentAnchor = new Vector2(0, 0);
            Origin = new Vector2(0, 0);
            _left = new Joystick(new Vector2(Size.X * 0.505f, Size.Y), UIColors.MoveJoystick);
            _left.Origin = new Vector2(0, 0);
            _left.ParentAnchor = new Vector2(0, 0);
            AddChild(_left);

            _right = new Joystick(new Vector2(Size.X * 0.505f, Size.Y), UIColors.ShootArrow);
            _right.Origin = new Vector2(0, 0);
            _right.ParentAnchor = new Vector2(0, 0);
            // The right joystick starts at the screen's horizontal midpoint.
            _right.Position = new Vector3(Size.X / 2, 0, 0);
            AddChild(_right);
            
            _aimAssist = new SpriteNode(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Aim_Assist);
            _aimAssist.ParentAnchor = new Vector2(0, 0);
            _aimAssist.ScaleAspectHeight(Size.Y * 0.15f);
            _aimAssist.SampleState = SampleStates.Point;
            _aimAssist.Hidden = true;
            AddChild(_aimAssist);

        }

        public override void Update(ClientTime time)
        {
            base.Update(time);
            // Moving is assigned every frame. Angle and speed change only while the left stick is
            // both Active and Distanced; otherwise they keep their last values.
            if (Moving = (_left.Active && _left.Distanced))
            {
                MoveAngle = new Angle(_left.Angle, true);
                MoveSpeed = _left.DistancePercent;
            }
            // Auto-shooting fires without a touch, and ShootAngle is still taken from the right
            // stick in that case.
            Shooting = (_right.Active || AutoShooting);
            if(Shooting)
                ShootAngle = new Angle(_right.Angle, true);
            if (_aimCallback != null)
            {
                // Spins the marker at π radians per second, half a turn each second, while a
                // target is pending.
                _aimAssist.Rotation -= time.ElapsedSec * (float)Math.PI;
            }
        }

        public override void SceneResized(int width, int height)
        {
            base.SceneResized(width, height);
            Size = new Vector2(width, height);
            Vector2 size = new Vector2(width * 0.505f, height);
            _left.Size = size;
            _right.Size = size;
            // For example, at width 1000 the left stick spans 0 to 505 and the right stick spans
            // 500 to 1005.
            _right.Position = new Vector3(width / 2, 0, 0);
            _aimAssist.ScaleAspectHeight(Size.Y * .25f);
        }

        public override void Aim(Action<Vector2> point)
        {
            // This node takes the touches while both joysticks ignore them; the marker starts at
            // the screen centre.
            Touchable = true;
            _left.Touchable = false;
            _right.Touchable = false;
            _aimCallback = point;
            _aimAssist.Position = new Vector3((Size / 2), 0);
            _aimAssist.Hidden = false;
        }

        public void EnableJoysticks()
        {
            _left.Touchable = true;
            _right.Touchable = true;
        }

        public override void TouchBegan(TouchLocation touch)
        {
            base.TouchBegan(touch);
            _aimAssist.Position = new Vector3(touch.Position, 0);

            // The joysticks become touchable again as soon as a touch starts on this node.
            EnableJoysticks();
        }

        public override void TouchMoved(TouchLocation touch)
        {
            base.TouchBegan(touch);
            _aimAssist.Position = new Vector3(touch.Position, 0);
        }

        public override void TouchEnded(TouchLocation touch, bool contains)
        {
            base.TouchEnded(touch, contains);
            _aimAssist.Hidden = true;
            // The callback fires only when a world exists and the touch ended inside this node. It
            // is cleared either way, so each Aim call yields at most one target.
            if (World.Shared != null && contains)
            {
                Vector3 cursorPos = World.Shared.ScreenToWorldPoint(new Vector3(touch.Position, 0));
                    _aimCallback?.Invoke(new Vector2(cursorPos.X, cursorPos.Y));
            }
            _aimCallback = null;
            EnableJoysticks();
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
            // Read every frame, so a changed joystick-scale option applies without rebuilding the
            // input.
            var scale = joystickScale.GetValue<float>();
            var vec = new Vector3(scale);
            _left.SetJoystickScale(vec);
            _right.SetJoystickScale(vec);
        }
    }
}
