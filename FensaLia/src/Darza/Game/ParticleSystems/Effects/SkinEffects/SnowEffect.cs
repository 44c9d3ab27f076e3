/*
 * Keeps a chain of white squares drifting down around the owner in world space. The constructor
 * emits one particle. Each particle fades over one second and emits one successor when its alpha
 * passes 0.8, so a new flake appears every 0.2 s and about five are alive at once. Sizes vary from
 * 0.65 to 0.85 of the base size.
 */
using JalbeVia.Tools;
using FensaLia.Data;
using FensaLia.Graphics;
using Microsoft.Xna.Framework;
using PoolSharp;
using System;

namespace FensaLia.Darza.Game.ParticleSystems.Effects.SkinEffects
{
    public class SnowEffect : ParticleSystem<ParticleData>
    {
        private const float Skull_Size = 0.25f;

        private const float Alpha_Threshold = 0.8f;

        private readonly GameTexture _texture;
        private readonly Rectangle _coords;

        private readonly Vector2 _size;

        protected override bool InWorldSpace => true;

        public SnowEffect()
        {
            var sprite = TextureManager.GetParticle(Particle.Square);
            _texture = sprite.Texture;
            _coords = sprite.Coords;
            _size = new Vector2(Skull_Size, Skull_Size);

            Emit(1, 0);
        }

        protected override void DrawParticleGameObject(GameRenderer renderer, float alpha, Vector3 position, Vector3 scale,
            float sin, float cos, ParticleData data)
        {
            var pos = Nodes.Node.RotateXYOrigin(data.Position * scale, sin, cos);
            var size = _size *
                new Vector2(data.Scale.X * scale.X, data.Scale.Y * scale.Y);

            renderer.DrawGameObject(_texture, _coords, position + pos, size * -0.5f, size, 0f, 1f,
                data.Color * (alpha * data.Alpha), Color.Black * alpha * data.Alpha, false);
        }

        private void Emit(int amount, int tag)
        {
            for (int i = 0; i < amount; i++)
            {
                var rot = (float)dRandom.NextDouble() * MathHelper.TwoPi;

                var scale = (float)dRandom.NextDouble() * 0.2f + 0.65f;

                var data = Allocations.BasicParticles.Take();

                data.Initialized = true;
                data.FromPool = true;

                data.Tag = tag;

                // The whole vector is scaled by one random factor times 0.6. A factor of 0.5
                // places the flake 0.3 out from the owner at a height of about 0.69 to 0.75, so
                // outer flakes start higher.
                data.Position = new Vector3((float)Math.Cos(rot), (float)Math.Sin(rot),
                    2.3f + (float)(dRandom.NextDouble() * 0.2)) *
                    (float)dRandom.NextDouble() * 0.6f;

                data.Scale = new Vector3(scale, scale, scale);

                data.Color = Color.White;

                data.Alpha = 1f;

                _particles.Add(data);
            }
        }

        protected override ParticleData UpdateParticle(ParticleData data, ClientTime time, out bool remove)
        {
            var alpha = data.Alpha - time.ElapsedSec;

            // Falls 1/1.5 units per second, about 0.67 over its life.
            data.Position.Z -= time.ElapsedSec / 1.5f;

            // The crossing check holds on one update only, so each flake spawns at most one
            // successor.
            if (data.Alpha > Alpha_Threshold && alpha <= Alpha_Threshold)
            {
                Emit(1, 0);
            }

            data.Alpha = alpha;
            remove = alpha <= 0f;

            return data;
        }

        protected override void SortParticles()
        { }
    }
}
