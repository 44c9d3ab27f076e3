/*
 * Draws static map objects as one flat sprite from the current animation frame, with no shadow and
 * a transparent glow. SetPosition computes the same world transform as Object3d before the
 * children are placed. Reset returns an initialized instance to the StaticObjectFlat pool.
 */
namespace FensaLia.Darza.Game.Objects.Map
{
    using JalbeVia.Data;
    using JalbeVia.Tools;
    using FensaLia.Data;
    using FensaLia.Graphics;
    using FensaLia.Nodes;
    using Microsoft.Xna.Framework;
    using PoolSharp;
    using System;
    public class StaticObjectFlat : StaticObject
    {
        protected override bool HasShadow => false;

        public StaticObjectFlat() {}

        public StaticObjectFlat(GameObjectData data) : base(data)
        {
            this.Set(data);
        }

        public override void Set(GameObjectData data)
        {
            // The glow is cleared before base Set runs.
            this.GlowColor = Color.Transparent;
            base.Set(data);
        }

        public override void Reset()
        {
            // Follows the same pooling rule as Object3d: only an object that was initialized is
            // marked uninitialized and added to this pool.
            var wasInitialized = this.Initialized;
            base.Reset();

            if ( !wasInitialized )
                return;

            this.Initialized = false;
            Allocations.StaticObjectFlat.Add(this);
        }

        public override void SetPosition(Vector3 position, float rotation, float rotateSin, float rotateCos,
            Vector3 scale)
        {
            // The world position is the parent position plus the rotated, scaled local position.
            // Sine and cosine are cached until the combined angle changes.
            this.ExactPosition = position + Node.RotateXYOrigin(this.Position, rotateSin, rotateCos) * scale;
            this._exactScale = scale * this.Scale;

            float num = rotation + this.Rotation;
            if ( !Utils.Equals(num, this._exactRotation) )
            {
                this._exactRotation = num;
                this._sin = (float) Math.Sin(num);
                this._cos = (float) Math.Cos(num);
            }

            int count = this._children.Count;
            for ( int i = 0; i < count; i++ )
                this._children[i].SetPosition(this.ExactPosition, num, this._sin, this._cos, this._exactScale);
        }

        public override void Draw(GameRenderer renderer, float alpha)
        {
            if ( this.Hidden )
                return;

            float alpha2 = alpha * this.Alpha;

            Sprite sprite = this.CurrentAnimation.Current;
            // With no current frame only the children are drawn.
            if ( sprite != null )
            {
                // The size is multiplied by the exact scale, centred by subtracting half of it,
                // and drawn one unit larger on each axis. For example, a 16 by 16 object at scale
                // 2 is drawn 33 by 33 with an offset of -16.
                Vector2 size = new Vector2(this.Size.X * this._exactScale.X, this.Size.Y * this._exactScale.Y);
                Vector2 zero = Vector2.One;
                Vector2 origin = new Vector2(0.5f);

                renderer.DrawGameObject(sprite.Texture, sprite.Coords, this.ExactPosition, -(origin * size), size + zero,
                    this._sin, this._cos, this.Color * alpha2, this.GlowColor, false, 0f, this.Mask1, this.Mask2,
                    this.SampleState);
            }

            this.DrawChildren(renderer, alpha2);
        }
    }
}
