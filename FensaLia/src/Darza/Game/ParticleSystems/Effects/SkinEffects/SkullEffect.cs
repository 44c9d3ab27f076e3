/*
 * Keeps a chain of skull sprites sinking above the owner in world space. The constructor emits one
 * skull. Each skull fades over one second and emits one successor when its alpha passes 0.6, 0.4 s
 * after spawn, so about two or three are on screen at once.
 */
using JalbeVia.Tools;
using FensaLia.Data;
using FensaLia.Graphics;
using Microsoft.Xna.Framework;
using PoolSharp;

namespace FensaLia.Darza.Game.ParticleSystems.Effects.SkinEffects
{
    public class SkullEffect : ParticleSystem<ParticleData>
    {
        private const float Skull_Size = 0.25f;

        /// <summary>
        /// Alpha at which a skull emits its successor.
        /// </summary>
        private const float Alpha_Threshold = 0.6f;

        private readonly GameTexture _texture;
        private readonly Rectangle _coords;

        private readonly Vector2 _size;

        protected override bool InWorldSpace => true;


        public SkullEffect()
        {
            var sprite = TextureManager.GetParticle(Particle.Skull);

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

            renderer.DrawGameObject(_texture, _coords, position + pos, size * -0.5f, size, 0f, 1f, 
                data.Color * (alpha * data.Alpha), Color.Black * alpha * data.Alpha, false);
        }

        private void Emit(int amount, int tag)
        {
            for (int i = 0; i < amount; i++)
            {
                var data = Allocations.BasicParticles.Take();

                data.Initialized = true;
                data.FromPool = true;

                data.Tag = tag;

                // X and Y spread from -0.5 to 0.5 around the owner, and Z starts between 0.6 and
                // 1.0.
                data.Position = new Vector3((float)(dRandom.NextDouble() - 0.5), (float)(dRandom.NextDouble() - 0.5), 
                    (float)(dRandom.NextDouble() * 0.4 + 0.6));

                data.Scale = Vector3.One;

                data.Color = Color.White;

                data.Alpha = 1f;

                _particles.Add(data);
            }
        }

        protected override ParticleData UpdateParticle(ParticleData data, ClientTime time, out bool remove)
        {
            var alpha = data.Alpha - time.ElapsedSec;

            // Sinks 1/1.5 units per second, so a skull starting at 0.6 ends near -0.07 when it has
            // faded out.
            data.Position.Z -= time.ElapsedSec / 1.5f;

            // This fires only on the update where alpha first reaches 0.6, so each skull spawns at
            // most one successor.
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
