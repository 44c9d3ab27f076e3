/*
 * Plays a looping animation of quiver sprites in object-local space. The constructor loads two
 * eight-frame strips, one large and one small, and schedules the first Emit after a random delay
 * of 0 to 2 seconds. From then on LateUpdate emits a fresh pair every 3 seconds. Each pair has one
 * large and one small particle, told apart by the suffix of a "Phase:Size" State string.
 * UpdateParticle cycles the frames, lifts each particle and moves it from FadeIn through Chill to
 * FadeOut, and DrawParticleGameObject picks the strip by the suffix.
 */
using JalbeVia.Tools;
using FensaLia.Data;
using FensaLia.Graphics;
using Microsoft.Xna.Framework;
using PoolSharp;
using System;

namespace FensaLia.Darza.Game.ParticleSystems.Effects.HatEffects
{
    public class CupidQuiverEffect : ParticleSystem<ParticleData>
    {
        private readonly GameTexture _texture;
        private readonly Rectangle[] _coords;
        private readonly Rectangle[] _smallCoords;
        private readonly Vector2 _size;
        /// <summary>
        /// Seconds since the last pair was emitted. It is only counted once the first Emit has set
        /// _started.
        /// </summary>
        private float _timer;

        private bool _started;

        private float _lifetime => 3f;
        /// <summary>
        /// Seconds each animation frame stays on screen; the Fps field on a particle counts down
        /// from this value.
        /// </summary>
        private float _fps => 0.2f;

        protected override bool InWorldSpace => false;


        public CupidQuiverEffect()
        {
            _coords = new Rectangle[8];
            _smallCoords = new Rectangle[8];
            _size = new Vector2(0.5f);

            for (int i = 0; i < _coords.Length; i++)
            {
                var sprite = TextureManager.GetParticle(Particle.CupidQuiver0 + i);
                _coords[i] = sprite.Coords;
                if (i == 0)
                {
                    _texture = sprite.Texture;
                }

                sprite = TextureManager.GetParticle(Particle.CupidQuiver8 + i);
                _smallCoords[i] = sprite.Coords;
            }

            float random = dRandom.NextFloat() * 2f;
            AddDelayedAction(random, Emit);
        }


        private void Emit()
        {
            _started = true;
            var data = Allocations.BasicParticles.Take();
            data.Initialized = true;
            data.FromPool = true;
            data.Position = new Vector3(0f, 0f, 1f);
            data.Scale = new Vector3(1f);
            data.Alpha = 0f;
            data.Color = Color.White;
            data.Tag = 0;
            data.Duration = _lifetime;
            // Replaces the Position set above with a random sideways offset, whose side is chosen
            // by NextSign, and a random height.
            data.Position = new Vector3(dRandom.NextFloat(0.25f, 0.65f) * dRandom.NextSign(), 0f, dRandom.NextFloat(-0.25f, 1.5f));
            // The part before the colon is the phase and the part after it picks the strip: B for
            // the large frames, S for the small ones.
            data.State = "FadeIn:B";
            data.Fps = _fps;

            _particles.Add(data);

            data = Allocations.BasicParticles.Take();
            data.Initialized = true;
            data.FromPool = true;
            data.Position = new Vector3(0f, 0f, 1f);
            data.Scale = new Vector3(1f);
            data.Alpha = 0f;
            data.Color = Color.White;
            data.Tag = 0;
            data.Duration = _lifetime;
            data.Position = new Vector3(dRandom.NextFloat(0.25f, 0.65f) * dRandom.NextSign(), 0f, dRandom.NextFloat(-0.25f, 1.5f));
            data.State = "FadeIn:S";
            data.Fps = _fps;

            _particles.Add(data);
        }

        protected override void DrawParticleGameObject(GameRenderer renderer, float alpha,
            Vector3 position, Vector3 scale, float sin, float cos, ParticleData data)
        {
            var size = _size *
                new Vector2(data.Scale.X * scale.X, data.Scale.Y * scale.Y);

            var prefix = data.State.Split(":")[1];
            var coords = _coords;
            if (prefix == "S")
            {
                coords = _smallCoords;
            }

            renderer.DrawGameObject(_texture, coords[data.Tag], position + Nodes.Node.RotateXYOrigin(data.Position * scale, sin, cos), size * -0.5f, size, 0f, 1f, data.Color * (alpha * data.Alpha), Color.Black * alpha * data.Alpha, false, sampleState: SampleState);
        }

        protected override ParticleData UpdateParticle(ParticleData data, ClientTime time, out bool remove)
        {
            data.Duration -= time.LogicElapsedSec;
            data.Fps -= time.LogicElapsedSec;

            data.Position.Z += time.LogicElapsedSec * 0.2f;

            if (data.Fps <= 0f)
            {
                // Tag wraps back to frame 0 after frame 7, so the animation loops for the
                // particle's whole lifetime.
                data.Tag = (data.Tag + 1) % _coords.Length;
                data.Fps = _fps;
            }


            var stateParts = data.State.Split(":");
            var state = stateParts[0];
            var suffix = stateParts[1];

            switch (state)
            {
                case "FadeIn":
                    {
                        // At 1.25 per second the fade-in takes 0.8 s. The fades use ElapsedSec,
                        // while Duration and Fps use LogicElapsedSec.
                        data.Alpha += time.ElapsedSec * 1.25f;
                        if (data.Alpha >= 1f)
                        {
                            data.State = "Chill:" + suffix;
                        }
                        break;
                    }
                case "Chill":
                    {
                        // With a 3 s lifetime this phase lasts from about 0.8 s to 2.2 s, which
                        // leaves 0.8 s to fade back out by the time Duration reaches 0.
                        if (data.Duration < 0.8f)
                        {
                            data.State = "FadeOut:" + suffix;
                            // The local state is updated as well, so the removal check below sees
                            // the new phase in this same call.
                            state = "FadeOut";
                        }
                        break;
                    }
                case "FadeOut":
                    {
                        data.Alpha -= time.ElapsedSec * 1.25f;
                        break;
                    }
            }

            remove = state == "FadeOut" && data.Alpha < 0f;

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

            if (_timer > _lifetime)
            {
                _timer = 0f;
                Emit();
            }
        }
    }
}
