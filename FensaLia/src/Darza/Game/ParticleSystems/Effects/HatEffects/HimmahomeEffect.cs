/*
 * Plays a six-frame sprite animation above the owner, one particle at a time. The constructor
 * schedules the first Emit after a random delay of 0 to 2 seconds. After that, LateUpdate emits
 * another particle whenever more than 1.55 s have passed. Each particle steps through its frames,
 * starts fading at frame 3 and holds the last frame until it is fully transparent.
 */
using JalbeVia.Tools;
using FensaLia.Data;
using FensaLia.Graphics;
using Microsoft.Xna.Framework;
using PoolSharp;

namespace FensaLia.Darza.Game.ParticleSystems.Effects.HatEffects
{
    public class HimmahomeEffect : ParticleSystem<ParticleData>
    {
        /// <summary>
        /// Seconds each frame after the first stays on screen; the first frame lasts the 0.3 s set
        /// in Emit.
        /// </summary>
        private const float LifeTime = 0.2f;

        private readonly GameTexture _texture;
        private readonly Rectangle[] _coords;
        private readonly Vector2 _size;
        private float _timer;

        private bool _started;

        public HimmahomeEffect()
        {
            _coords = new Rectangle[6];
            _size = new Vector2(0.5f);

            for (int i = 0; i < 6; i++)
            {
                var sprite = TextureManager.GetParticle(Particle.Himmahome0 + i);
                _coords[i] = sprite.Coords;
                if (i == 0)
                {
                    _texture = sprite.Texture;
                }
            }

            float random = dRandom.NextFloat() * 2f;
            AddDelayedAction(random, Emit);
        }

        protected override bool InWorldSpace => false;

        private void Emit()
        {
            _started = true;
            var data = Allocations.BasicParticles.Take();
            data.Initialized = true;
            data.FromPool = true;
            data.Position = new Vector3(0f, 0f, 1f);
            data.Scale = new Vector3(1f);
            data.Alpha = 1f;
            data.Color = Color.White;
            data.Tag = 0;
            data.Duration = 0.3f;
            data.Position = new Vector3(dRandom.NextFloat() * 0.5f - 0.25f, 0f, dRandom.NextFloat(2f, 4f));

            _particles.Add(data);
        }

        protected override void DrawParticleGameObject(GameRenderer renderer, float alpha, Vector3 position, Vector3 scale, float sin, float cos, ParticleData data)
        {
            var size = _size *
                new Vector2(data.Scale.X * scale.X, data.Scale.Y * scale.Y);

            renderer.DrawGameObject(_texture, _coords[data.Tag], position + Nodes.Node.RotateXYOrigin(data.Position * scale, sin, cos), size * -0.5f, size, 0f, 1f, data.Color * (alpha * data.Alpha), Color.Black * alpha * data.Alpha, false, sampleState: SampleState);
        }

        protected override ParticleData UpdateParticle(ParticleData data, ClientTime time, out bool remove)
        {
            data.Duration -= time.LogicElapsedSec;

            // Fading at 1.25 per second from frame 3 takes 0.8 s. Frames 0 to 2 last 0.3 + 0.2 +
            // 0.2 = 0.7 s, frames 3 and 4 use 0.4 s of the fade, and frame 5 covers the rest, for
            // about 1.5 s in total.
            if (data.Tag >= 3)
            {
                data.Alpha -= time.ElapsedSec * 1.25f;
            }

            // Frame 5 never advances, so the modulo never wraps and the particle ends on its last
            // frame.
            if (data.Tag != 5 && data.Duration <= 0f)
            {
                data.Duration = LifeTime;
                data.Tag = (data.Tag + 1) % 6;
            }

            remove = data.Alpha <= 0f;

            return data;
        }

        protected override void SortParticles()
        { }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);

            if (!_started)
            {
                return;
            }

            _timer += time.ElapsedSec;

            if (_timer > 1.55f)
            {
                _timer = 0f;
                Emit();
            }
        }
    }
}
