/*
 * Spawns a short-lived dust puff that trails its owner while the owner moves on the X/Y plane.
 * Each puff is one particle that rises along Z and steps through five haze-to-dust frames. It then
 * spins and fades before it is removed. The constructor emits the first puff unconditionally;
 * after that, Update emits at most one puff per 0.1 seconds, and only when the previous Update saw
 * the owner's position change. UpdateParticle advances each puff's frame, rise and fade, and
 * DrawParticleGameObject picks the frame from the puff's Tag.
 */
using System;
using JalbeVia.Tools;
using FensaLia.Darza.Game.ParticleSystems.Effects.Data;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using JalbeVia.Structures;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.ParticleSystems.Effects.SkinEffects
{
    public class AxisDustEffect : ParticleSystem<ParticleData>
    {
        protected override bool InWorldSpace => true;
        private const float Particle_Size = 0.5f;
        private const float Alpha_Threshold = 0.6f;
        
        private readonly GameTexture _texture;
        private readonly Vector2 _size;
        private float _time;
        private float _prevTime;
        
        private Vector3 _oldPosition;
        private bool _moving;

        /// <summary>
        /// Frame table indexed by ParticleData.Tag, running from the first haze frame at Tag 0 to
        /// the dust frame at Tag 4, so Tag must stay within 0..4.
        /// </summary>
        private readonly Rectangle[] coords = new Rectangle[5];

        public AxisDustEffect()
        {
            var sprite = TextureManager.GetParticle(Particle.Dust);
            _texture = sprite.Texture;
            coords[0] = TextureManager.GetParticle(Particle.OvalHaze).Coords;
            coords[1] = TextureManager.GetParticle(Particle.FullHaze).Coords;
            coords[2] = TextureManager.GetParticle(Particle.ThreeQHaze).Coords;
            coords[3] = TextureManager.GetParticle(Particle.HalfHaze).Coords;
            coords[4] = TextureManager.GetParticle(Particle.Dust).Coords;
            _size = new Vector2(Particle_Size, Particle_Size);
            
            Emit(1);
        }

        public override void Update(ClientTime time)
        {
            base.Update(time);
            _time += time.ElapsedSec;

            // _moving still holds the result of the previous call's position check, so emission
            // lags the detected motion by one Update.
            if (_moving)
            {
                // Throttle: with _prevTime at 0.3, the next puff needs _time above 0.4.
                if (_time - _prevTime > 0.1f)
                {
                    Emit(1);
                    _prevTime = _time;
                }
            }

            _moving = false;
            if (Owner != null)
            {
                // Only X and Y are compared, so a change in Z alone does not count as moving.
                // _oldPosition starts at the zero vector, so the first call with an owner away
                // from the origin reports movement.
                if (Math.Abs(_oldPosition.X - Owner.Position.X) > Float_Tolerance)
                    _moving = true;
            
                if (Math.Abs(_oldPosition.Y - Owner.Position.Y) > Float_Tolerance)
                    _moving = true;

                _oldPosition = Owner.Position;
            }
        }

        protected override void DrawParticleGameObject(GameRenderer renderer, float alpha, 
            Vector3 position, Vector3 scale, float sin, float cos, ParticleData data)
        {
            // The particle offset is scaled by the system scale, then rotated by the supplied
            // sin/cos about the origin before it is added to position.
            var rotated = Node.RotateXYOrigin(data.Position * scale, sin, cos);
            var size = _size * new Vector2(data.Scale.X * scale.X, data.Scale.Y * scale.Y);
            
            renderer.DrawGameObject(_texture, coords[data.Tag], position + rotated, size * -0.5f, size,
                (float) Math.Sin(data.Rotation), (float) Math.Cos(data.Rotation), data.Color * (alpha * data.Alpha),
                Color.Black * alpha * data.Alpha, false, 0f, -1, -1, SampleStates.Point, 0f, null, false, false, false);
        }
        
        private void Emit(int amount)
        {
            for (var i = 0; i < amount; i++)
            {
                var data = Allocations.BasicParticles.Take();
                data.Initialized = true;
                data.FromPool = true;
                data.Tag = 0;
                // After the 0.75 factor, Y is 0.075 and Z lies in [-0.1125, 0.1125).
                data.Position = new Vector3(0f, 0.1f, (float) dRandom.NextDouble() * 0.30f - 0.15f) * 0.75f;
                // Uniform scale in [0.5, 1.25).
                data.Scale = new Vector3((float) dRandom.NextDouble() * 0.75f + 0.5f);
                data.Color = Color.White;
                data.Alpha = 1f;
                // Fps is a per-frame countdown, not a rate: the frame advances whenever it reaches
                // zero.
                data.Fps = 0.15f;
                data.Rotation = 0;

                _particles.Add(data);
            }
        }

        protected override ParticleData UpdateParticle(ParticleData data, ClientTime time, out bool remove)
        {
            data.Duration += time.ElapsedSec;
            // Z rises 1.15 units per second, about 1.15 over the puff's one-second life.
            data.Position.Z += time.ElapsedSec * 1.15f;
            
            data.Fps -= time.ElapsedSec;
            // Rotation only advances once the final dust frame is shown. Tag is checked before
            // this call's frame step, so the update that first reaches Tag 4 does not rotate yet.
            if (data.Tag == 4)
                data.Rotation += time.ElapsedSec * 1f;

            // Tag stops at 4, so it never indexes past coords. At 0.15 s per frame, Tag reaches 4
            // about 0.6 s after emission.
            if (data.Fps <= 0 && data.Tag != 4)
            {
                data.Tag++;
                data.Fps = 0.15f;
            }

            // The fade starts at 0.7 s, and the ramp argument drops by 1 per 0.5 s; for example,
            // at 0.95 s it is 1 - 0.25/0.5 = 0.5 before easing.
            if (data.Duration > 0.7f)
                data.Alpha = NodeAction.ModifyStep(1f - (data.Duration - 0.7f) / 0.5f, StepModifier.EaseOutQuad);

            // Every puff lives one second from emission.
            remove = data.Duration >= 1.0f;
            return data;
        }

        /// <summary>
        /// Does no sorting, so particles stay in the order they were added.
        /// </summary>
        protected override void SortParticles() { }
    }
}
