/*
 * Node that draws one sprite region as a game object. Its texture comes either from a fixed sprite
 * or from an Animation whose FrameIncremented callback swaps the sprite on each frame advance.
 * LateUpdate ticks whichever animation the item holds.
 */
using JalbeVia.Data.Items;
using JalbeVia.Tools;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Graphics.Data;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.Objects {
    public class ItemObject : Node {
        public Color GlowColor = Color.Black;
        public GameTexture Texture;
        public Rectangle Coords;
        public bool AlphaOutline;
        public bool FlipX;
        public int Mask1 = -1;
        public int Mask2 = -1;
        
        //Used by animation, from data.
        private Animation _animation;
        
        //Imported from another animation
        public Animation Animation;

        public ItemObject() {
            SampleState = SampleStates.Point;
        }

        public ItemObject(Sprite sprite) {
            SetSprite(sprite);
            _textureId = sprite.Texture.Id;
        }

        /// <summary>
        /// No sprite is set here; Texture stays null, so Draw skips the item until the animation's
        /// first frame advance or a SetSprite call.
        /// </summary>
        public ItemObject(ItemData data) {
            if (data.Textures.Length > 0) {
                _animation = new Animation(data.File, data.Textures[0], data);
                _animation.FrameIncremented = FrameIncremented;
            }
        }

        public ItemObject(Animation animation) {
            Animation = animation;
            // SetState runs before the callback is hooked, so its frame change does not reach this
            // item, and the sprite is applied by hand below. The assignment also replaces any
            // handler that the shared animation already had.
            animation.SetState(AnimationState.Attack);
            animation.FrameIncremented = FrameIncremented;
            FrameIncremented(0, animation.Current);
        }

        private void FrameIncremented(int id, Sprite sprite) {
            SetSprite(sprite);
        }

        public void SetSprite(Sprite sprite, bool keepSize = false) {
            Texture = sprite.Texture;
            Coords = sprite.Coords;
            if (!keepSize)
                Size = new Vector2(sprite.Coords.Width, sprite.Coords.Height);
            _textureId = sprite.Texture.Id;
        }

        /// <summary>
        /// Unlike the Sprite overload, this leaves Size and _textureId untouched.
        /// </summary>
        public void SetSprite(SpriteData spriteData) {
            Texture = spriteData.Texture;
            Coords = spriteData.Coords;
        }

        public override void Draw(GameRenderer renderer, float alpha) {
            if (Hidden || Texture == null)
                return;
            {
                var remAlpha = alpha * Alpha;

                var scSize = new Vector2(Size.X * _exactScale.X, Size.Y * _exactScale.Y);
                
                // For example, with Coords 8 pixels tall and scSize (40, 40), space * scSize * -1
                // gives (-20, -5).
                var space = new Vector2(0.5f, 1f / Coords.Height);
                
                renderer.DrawGameObject(Texture, Coords, ExactPosition,
                    scSize * Origin * -1,
                    scSize,
                    _sin, _cos,
                    Color * remAlpha, GlowColor,  FlipX, 0,
                    Mask1, Mask2,
                    SampleState, 0, space * scSize * -1,
                    AlphaOutline, false, true);

                // Children receive the alpha after this node's own fade has been applied.
                DrawChildren(renderer, remAlpha);
            }
        }

        public override void LateUpdate(ClientTime time) {
            base.LateUpdate(time);
            _animation?.Update(time.ElapsedSec);
            Animation?.Update(time.ElapsedSec);
        }
    }
}
