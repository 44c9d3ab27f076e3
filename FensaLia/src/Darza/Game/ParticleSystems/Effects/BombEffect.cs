/*
 * Animates a projectile that flies from a start offset to the effect's own position along a
 * falling arc and leaves a trail of fading sparks. The constructor emits one lead particle with
 * tag 1. Each UpdateParticle call on the lead recomputes its position from the shared elapsed time
 * _time and spawns trail particles with tag 0 at a fixed rate; those then drift, shrink and change
 * color on their own. Update advances _time before the base update, calls Finish once the flight
 * time is reached, and removes the system from its parent once no particles remain.
 */
using JalbeVia.Tools;
using FensaLia.Data;
using FensaLia.Darza.Game.ParticleSystems.Effects.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using System;

namespace FensaLia.Darza.Game.ParticleSystems.Effects
{
    public class BombEffect : ParticleSystem<BombParticleData>
    {
        private const float Bomb_Fly_Height = 7;

        #region Constants

        private static float Trail_Particles_Per_Second = 30;
        private static float Trail_Particle_Lifetime = 1;

        private static float Trail_Speed_Min = 0.8f;
        private static float Trail_Speed_Range = 0.4f;

        private static float Lead_Particle_Scale = 3;
        private static float Trail_Particle_Scale = 2;

        /// <summary>
        /// When drawn, these scales are multiplied by the 0.125 BombSize, so the lead appears 0.375
        /// units across and a fresh trail particle 0.25 units.
        /// </summary>
        private static readonly Vector3 _leadParticleSize = new Vector3(Lead_Particle_Scale, Lead_Particle_Scale, Lead_Particle_Scale);
        private static readonly Vector3 _trailParticleSize = new Vector3(Trail_Particle_Scale, Trail_Particle_Scale, Trail_Particle_Scale);

        #endregion

        private readonly GameTexture _texture;
        private readonly Rectangle _coords;
        private readonly Vector2 _size;
        /// <summary>
        /// Offset from the destination back to the launch point (from - to). Step 0 puts the lead
        /// here and step 1 puts it at the origin.
        /// </summary>
        private readonly Vector3 _targetVector;

        private float BombSize = 0.125f;
        private float _time;
        /// <summary>
        /// Countdown to the next trail spawn. Because it starts at zero, the first lead update
        /// emits a trail particle at once.
        /// </summary>
        private float _timeTillNextDiffuse;

        private readonly Color _color;
        private readonly Color _lerp;
        /// <summary>
        /// Flight duration in seconds and the divisor for the progress fraction step.
        /// </summary>
        private readonly float bomb_time;

        public BombEffect(float time, Vector3 from, Vector3 to, Color color, Color lerp)
        {
            bomb_time = time;
            _color = color;
            _lerp = lerp;

            _targetVector = from - to;

            Sprite sprite = TextureManager.GetParticle(Particle.Circle);

            _texture = sprite.Texture;
            _coords = sprite.Coords;
            _size = new Vector2(BombSize, BombSize);

            // Tag 1 marks the lead; UpdateParticle treats any nonzero tag as the lead.
            Emit(1, 1);
        }

        /// <summary>
        /// The base size is scaled by the particle's and the system's scale. The offset of minus
        /// half the size centers the sprite, and the particle's own rotation is passed as sin/cos.
        /// </summary>
        protected override void DrawParticleGameObject(GameRenderer renderer, float alpha, Vector3 position, Vector3 scale, float sin, float cos, BombParticleData data)
        {
            Vector2 size = _size * new Vector2(data.Scale.X * scale.X, data.Scale.Y * scale.Y);

            renderer.DrawGameObject(_texture, _coords, position + Node.RotateXYOrigin(data.Position * scale, sin, cos), size * -0.5f, size, (float)Math.Sin(data.Rotation), (float)Math.Cos(data.Rotation),
                data.Color * (alpha * data.Alpha), Color.Black * alpha * data.Alpha, false, 0, -1, -1, SampleState);
        }

        /// <summary>
        /// Quarter-cosine height curve: step 0 gives sin(π/2)·60 = 60, step 0.5 gives about 42.4
        /// and step 1 gives 0. The lead therefore descends from 60 to ground level, falling
        /// steepest near the end.
        /// </summary>
        private float GetZ(float step)
        {
            return (float)Math.Sin(step * Math.PI / 2 + Math.PI / 2) * 60;
        }

        private void Emit(int amount, int tag)
        {
            // Guards the division in step. No lead is created here, so Update finds no particles
            // and removes the system on its first call.
            if (bomb_time <= 0.01f) return;

            // At construction _time is 0, so the lead starts at the full offset with Z of 60,
            // which matches what UpdateParticle computes for step 0.
            float step = _time / bomb_time;

            Vector3 _bombPosition = _targetVector;
            _bombPosition.Z = GetZ(step);

            for (int i = 0; i < amount; i++)
            {
                BombParticleData data = Allocations.BombParticles.Take();

                data.Initialized = true;
                data.FromPool = true;

                data.Tag = tag;
                data.Position = _bombPosition;

                data.Scale = _leadParticleSize;
                data.Color = _color;
                data.Alpha = 1;

                _particles.Add(data);
            }
        }

        public override void Update(ClientTime time)
        {
            // Time is added before base.Update so this frame's particle updates see the current
            // progress.
            _time += time.ElapsedSec;

            base.Update(time);

            if (_time >= bomb_time)
                Finish();
            if (_particles.Count == 0)
                RemoveFromParent();
        }

        protected override BombParticleData UpdateParticle(BombParticleData data, ClientTime time, out bool remove)
        {
            if (data.Tag == 0)
            {
                // Trail scale drops by 2 per second (trail size over a 1 s lifetime), so a
                // particle starting at 2 is removed after about one second. The color blend factor
                // reaches 1 after 0.5 s.
                data.Life += time.ElapsedSec;

                data.Scale -= _trailParticleSize * (time.ElapsedSec / Trail_Particle_Lifetime);
                data.Color = Node.LerpColor(_color, _lerp, data.Life / (Trail_Particle_Lifetime / 2));

                data.Position += data.Vector * time.ElapsedSec;

                remove = data.Scale.X <= 0;
            }
            else
            {
                float step = _time / bomb_time;

                // The effect sits at the target; the lead particle moves from the start offset
                // (_targetVector) to the origin, with Z following the arc.
                Vector3 bombPosition = _targetVector * (1 - step);
                bombPosition.Z = GetZ(step);

                data.Position = bombPosition;

                // Half a turn over the flight: rotation goes from 0 to π as step goes from 0 to 1.
                data.Rotation = (float)(Math.PI * step);
                remove = step >= 1;

                _timeTillNextDiffuse -= time.ElapsedSec;

                // A loop instead of an if keeps the rate near 30 per second on long frames; a 0.1
                // s frame spawns about three particles.
                while (_timeTillNextDiffuse <= 0)
                {
                    _timeTillNextDiffuse += (1 / Trail_Particles_Per_Second);

                    // Trail particles leave the lead's current position in a random XY direction
                    // at 0.8 to 1.2 units per second.
                    float angle = (float)dRandom.NextDouble() * 2 * (float)Math.PI,
                          speed = Trail_Speed_Min + ((float)dRandom.NextDouble() * Trail_Speed_Range);

                    BombParticleData particle = Allocations.BombParticles.Take();

                    particle.Initialized = true;
                    particle.FromPool = true;

                    particle.Tag = 0;
                    particle.Position = data.Position;
                    particle.Vector = new Vector3((float)Math.Cos(angle) * speed, (float)Math.Sin(angle) * speed, 0);

                    particle.Scale = _trailParticleSize;
                    particle.Color = _color;
                    particle.Alpha = 1;

                    _particles.Add(particle);
                }
            }

            return data;
        }

        protected override void SortParticles()
        {
            // Puts trail particles (tag 0) before the lead (tag 1). List.Sort is not stable, so
            // the order within a tag can change between sorts.
            _particles.Sort(Sort);
        }

        private int Sort(BombParticleData a, BombParticleData b)
        {
            if (a.Tag == b.Tag) return 0;
            return a.Tag > b.Tag ? 1 : -1;
        }
    }
}
