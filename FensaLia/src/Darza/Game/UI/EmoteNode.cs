/*
 * A short-lived emote that plays an item's attack animation, drifts along Z at one unit per
 * second, fades in over a quarter second, fades out during its last second, and then removes
 * itself. The animation drives the visible frame through SetItemSprite, which swaps the child's
 * texture and coordinates.
 */
using JalbeVia.Data;
using JalbeVia.Data.Items;
using FensaLia.Darza.Game.Objects;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI
{
    public class EmoteNode : Node
    {
        private readonly Animation _animation;
        private readonly ItemObject _sprite;
        private float _lifeTime = 3f;
        private bool _fadeIn = true;

        public EmoteNode(ItemData data) : base()
        {
            LockRotation = true;
            _animation = new Animation(data.File, data.Textures[0], data, false);
            _animation.SetState(AnimationState.Attack, false);
            _animation.FrameIncremented = SetItemSprite;
            Sprite sprite = TextureManager.GetSprite(data.File, (int)data.Index, false);
            _sprite = new ItemObject(sprite);

            AddChild(_sprite);
            Scale = new Vector3(0.05f);
            Alpha = 0f;
        }

        /// <summary>
        /// Resizes to the frame's aspect ratio with the shorter side set to 1. A 64×32 frame gives
        /// a ratio of 0.5 and Size (2, 1), a 32×64 frame gives (1, 2), and square frames fall to
        /// the else branch with (1, 1).
        /// </summary>
        private void SetItemSprite(int id, Sprite sprite)
        {
            var texture = sprite.Texture;
            var coords = sprite.Coords;

            _sprite.Texture = texture;
            _sprite.Coords = coords;
            
            if (coords.Width > coords.Height)
            {
                var ratio = coords.Height / (float)coords.Width;
                Size = new Vector2(1 / ratio, 1);
            }
            else
            {
                var ratio = coords.Width / (float)coords.Height;
                Size = new Vector2(1, 1 / ratio);
            }
        }
        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);

            _animation.Update(time.ElapsedSec);

            Position.Z += time.ElapsedSec;

            if (_fadeIn)
            {
                Alpha += time.ElapsedSec * 4;
                if (Alpha >= 1f)
                {
                    _fadeIn = false;
                }
            }

            // The life is 3 seconds. In the last second alpha drops by 2 per second and reaches 0
            // after about half a second; removal happens on the first update after the life
            // reaches 0.
            if (_lifeTime > 0)
            {
                _lifeTime -= time.ElapsedSec;

                if (_lifeTime < 1f)
                {
                    Alpha -= time.ElapsedSec * 2;
                }
            }
            else
            {
                RemoveFromParent();
            }
        }
    }
}
