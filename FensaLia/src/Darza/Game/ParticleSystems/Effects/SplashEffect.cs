/*
 * Throws a few colored droplets from a point toward a target direction, as a splash tinted with a
 * tile's colors. The constructor derives the throw angle from the from/to vector and picks the
 * tile's palette, or white when there is none. It then emits 3 to 5 droplets, scaled by multi.
 * Each Update advances the shared flight clock before base.Update, so UpdateParticle lifts every
 * droplet on the same parabolic height curve for that frame while each droplet drifts along its
 * own velocity and shrinks. After 0.75 seconds the system calls Finish, and it removes itself from
 * its parent once no particles remain.
 */
using System;
using PoolSharp;
using JalbeVia.Tools;
using FensaLia.Darza.Game.ParticleSystems.Effects.Data;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.ParticleSystems.Effects
{
    public class SplashEffect : ParticleSystem<SplashParticleData>
    {
        private readonly GameTexture _texture;
        private readonly Rectangle _coords;
        private readonly Vector2 _size;
        /// <summary>
        /// Only its direction is used, through _angle; its length does not affect droplet speed.
        /// </summary>
        private readonly Vector3 _targetVector;
        private float _time;

        private readonly Color[] _colors;
        private float _angle;

        private static readonly Vector3 _leadParticleSize = new Vector3(2f, 2f, 2f);
        private const float Splash_Fly_Time = 0.75f; //На сколько долго летит брызга
        private const float Splash_Fly_Height = 0.5f; //На какую дистанцию брызга долетит
        private const float Trail_Particle_Lifetime = 1; //Сколько живут частики (долждна водная часть брызгаться) (Используется для скорости уменьшения маштаба)
        private const float Trail_Speed_Min = 0.4f; //Минимальная скорость водных частиц
        private const float Trail_Speed_Range = 0.40f;
        private const float Lead_Particle_Scale = 2f;
        
        public SplashEffect(Vector3 from, Vector3 to, int tileIndex, float multi)
        {
            _targetVector = to - from;
            _angle = (float)Math.Atan2(_targetVector.Y, _targetVector.X);

            var sprite = TextureManager.GetParticle(Particle.Square);
            _texture = sprite.Texture;
            _coords = sprite.Coords;
            _size = new Vector2(Default_Particle_Size, Default_Particle_Size);

            // A tile missing from ColorsOfTile, or mapped to an empty array, falls back to white,
            // so Emit's random index always has a color to pick.
            if (TextureManager.ColorsOfTile.ContainsKey(tileIndex))
            {
                _colors = TextureManager.ColorsOfTile[tileIndex];
                if (_colors.Length == 0)
                    _colors = new[] { Color.White };
            }
            else
                _colors = new[] { Color.White };

            // Next(3, 6) gives 3 to 5; for example, 4 with multi 1.5 gives 6, halved to 3 under
            // fast graphics. The cast truncates, so a small multi can yield zero particles, and
            // then the first Update removes the effect.
            var amount = (int) (dRandom.Next(3, 6) * multi);
            if (GameRenderer.Fast_Graphics)
                amount /= 2;
            
            Emit(amount);
        }
        
        protected override void DrawParticleGameObject(GameRenderer renderer, float alpha, 
            Vector3 position, Vector3 scale, float sin, float cos, SplashParticleData data)
        {
            var size = _size * new Vector2(data.Scale.X * scale.X, data.Scale.Y * scale.Y);
            
            renderer.DrawGameObject(_texture, _coords, position + Node.RotateXYOrigin(data.Position * scale, sin, cos), 
                size * -0.5f, size, 0f, 1f, data.Color * alpha, Color.Black * alpha, false, 0f, -1, -1, 
                SampleState, 0f, null, true, false, true);
        }
        
        /// <summary>
        /// Parabola over step in [0, 1]: 0 at both ends and Splash_Fly_Height at 0.5. For example,
        /// step 0.25 gives s = -0.5 and 0.5 * 0.75 = 0.375.
        /// </summary>
        private float GetZ(float step)
        {
            var s = 2f * step - 1f;
            return Splash_Fly_Height * (1f - s * s);
        }
        
        private void Emit(int amount)
        {
            for (var i = 0; i < amount; i++)
            {
                // Speed lies in [0.4, 0.8).
                var speed = Trail_Speed_Min + (float) dRandom.NextDouble() * Trail_Speed_Range;
                var data = Allocations.SplashParticles.Take();
                data.Initialized = true;
                data.FromPool = true;
                // Per-droplet multiplier on the shared arc, in [0, 3), so peak heights range up to
                // 1.5.
                data.HeightOffset = (float) dRandom.NextDouble() * 3;
                // Starting XY spread is within about ±0.167 of the effect's position.
                data.Position = new Vector3((float) dRandom.NextDouble() - 0.5f, (float) dRandom.NextDouble() - 0.5f, 0) / 3f;
                // Uniform scale in (1.5, 2].
                data.Scale = _leadParticleSize - new Vector3((float) (dRandom.NextDouble() * 0.5));
                data.Color = _colors[dRandom.Next(_colors.Length)];
                // The throw angle's cosine and sine are each jittered by [-0.5, 0.5), then scaled
                // by speed, so the droplets fan out around the target direction.
                data.Vector = new Vector3(speed * ((float) Math.Cos(_angle) + ((float) dRandom.NextDouble() - 0.5f)), 
                    speed * ((float) Math.Sin(_angle) + ((float) dRandom.NextDouble() - 0.5f)), 0f);

                _particles.Add(data);
            }
        }

        public override void Update(ClientTime time)
        {
            // Advanced before base.Update so that UpdateParticle reads this frame's time.
            _time += time.ElapsedSec;
            base.Update(time);
            
            if (_time >= Splash_Fly_Time)
                Finish();
            
            if (_particles.Count == 0)
                RemoveFromParent();
        }
        
        protected override void SortParticles() { }
        
        protected override SplashParticleData UpdateParticle(SplashParticleData data, ClientTime time, out bool remove)
        {
            // Scale falls by 2 per second, so a droplet that starts at 1.5 to 2 lasts 0.75 to 1 s.
            data.Scale -= _leadParticleSize * (time.ElapsedSec / Trail_Particle_Lifetime);
            data.Position += data.Vector * time.ElapsedSec;
            // Z is overwritten each frame rather than integrated, so the zero Z in Vector has no
            // effect.
            data.Position.Z = GetZ(_time / Splash_Fly_Time) * data.HeightOffset;

            // Only X is tested; all three components shrink together.
            remove = data.Scale.X <= 0;
            return data;
        }
    }
}
