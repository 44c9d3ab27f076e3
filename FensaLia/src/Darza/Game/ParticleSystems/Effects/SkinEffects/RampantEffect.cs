/*
 * Keeps a chain of colored squares rising around the owner in world space. The constructor emits
 * one particle. Each particle fades out over one second and emits one successor as its alpha
 * passes 0.8, so about five are alive at any time. Sizes range from 0.65 to 0.85 of the base size,
 * and colors are picked at random from a five-entry palette.
 */
using JalbeVia.Tools;
using FensaLia.Data;
using FensaLia.Graphics;
using Microsoft.Xna.Framework;
using PoolSharp;
using System;

namespace FensaLia.Darza.Game.ParticleSystems.Effects.SkinEffects
{
    public class RampantEffect : ParticleSystem<ParticleData>
    {
        private const float Skull_Size = 0.25f;

        /// <summary>
        /// Alpha at which a particle emits its successor; fading at 1 per second, that is 0.2 s
        /// after spawn.
        /// </summary>
        private const float Alpha_Threshold = 0.8f;

        private readonly GameTexture _texture;
        private readonly Rectangle _coords;

        private readonly Vector2 _size;

        protected override bool InWorldSpace => true;

        public RampantEffect()
        {
            var sprite = TextureManager.GetParticle(Particle.Square);
            _texture = sprite.Texture;
            _coords = sprite.Coords;
            _size = new Vector2(Skull_Size, Skull_Size);

            Emit(1, 0);
        }

        protected override void DrawParticleGameObject(GameRenderer renderer, float alpha, Vector3 position, Vector3 scale, float sin, float cos, ParticleData data)
        {
            var pos = Nodes.Node.RotateXYOrigin(data.Position * scale, sin, cos);
            var size = _size *
                new Vector2(data.Scale.X * scale.X, data.Scale.Y * scale.Y);

            renderer.DrawGameObject(_texture, _coords, position + pos, size * -0.5f, size, 0f, 1f, data.Color * (alpha * data.Alpha), Color.Black * alpha * data.Alpha, false, 0f, -1, -1, SampleStates.Point, 0f, null, true);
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

                // The whole vector is scaled by a random factor times -0.6, which flips X and Y
                // and makes Z positive. A factor of 0.5 puts the particle 0.3 out and about 0.69
                // to 0.75 up.
                data.Position = new Vector3((float)Math.Cos(rot), (float)Math.Sin(rot), 
                    -2.3f + (float)(dRandom.NextDouble() * -0.2)) *
                    (float)dRandom.NextDouble() * -0.6f;

                data.Scale = new Vector3(scale, scale, scale);

                data.Color = Colors[dRandom.Next(Colors.Length)];

                data.Alpha = 1f;

                _particles.Add(data);
            }
        }

        protected override ParticleData UpdateParticle(ParticleData data, ClientTime time, out bool remove)
        {
            var alpha = data.Alpha - time.ElapsedSec;

            // Rises 1/1.5 units per second, about 0.67 over its one-second life.
            data.Position.Z += time.ElapsedSec / 1.5f;

            // The crossing test fires only on the update where alpha first drops to the threshold,
            // so each particle emits one successor.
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

        private static Color[] Colors = new Color[]
        {
            ColorUtils.GetColor("#4b1c3b"),
            ColorUtils.GetColor("#943045"),
            ColorUtils.GetColor("#672442"),
            ColorUtils.GetColor("#3a1533"),
            ColorUtils.GetColor("#702543"),
        };
    }
}
