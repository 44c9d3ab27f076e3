/*
 * Plays a short radial burst of circle particles around the node and removes itself when no
 * particles remain. The constructor emits every particle at once. Update advances the shared clock
 * _time before the base update runs, and UpdateParticle compares that clock with Blast_Time.
 * Before Blast_Time particles only drift and fade; after it they also shrink and can be removed.
 * Alpha drops by one per second, so a particle that starts at full alpha is gone about a second
 * after the burst starts.
 */
using System;
using JalbeVia.Structures;
using JalbeVia.Tools;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;
using FensaLia.Data;
using FensaLia.Darza.Game.ParticleSystems.Effects.Data;
using FensaLia.Nodes;
using FensaLia.Graphics;

namespace FensaLia.Darza.Game.ParticleSystems.Effects
{
    public class BlastEffect : ParticleSystem<BlastParticleData>
    {

        /// <summary>
        /// Length in seconds of the first phase. Particles never shrink or get removed until _time
        /// passes this value.
        /// </summary>
        public const float Blast_Time = 0.3f;
        /// <summary>
        /// Time over which scale drops by its per-phase amount. With 1.3 units per 0.45 s, a
        /// particle loses about 2.9 scale units per second.
        /// </summary>
        private const float Size_Out_Time = 0.45f;
        private const float Particle_Diffuse_Radius = 0.65f;
       

        private readonly GameTexture _texture;
        private readonly Rectangle _coords;
        private readonly Vector2 _size;
        private readonly float _radius;
        private float _time;

        private readonly Color _color;
        private readonly Color _lerp;

        public BlastEffect(float radius, Color color, Color lerp)
        {
            _radius = radius;
            _color = color;
            _lerp = lerp;
            var t = TextureManager.GetParticle(Particle.Circle);
            _texture = t.Texture;
            _coords = t.Coords;
            // Base draw size is three quarters of the default particle size. Each particle's Scale
            // multiplies it again when drawn.
            _size = new Vector2(Default_Particle_Size, Default_Particle_Size) * 0.75f;

            // Fast graphics mode uses 30 particles instead of 100.
            var amount = 100;

            if (GameRenderer.Fast_Graphics) {
                amount = 30;
            }

            Emit(amount, 0);
        }

        protected override void DrawParticleGameObject(GameRenderer renderer, float alpha, Vector3 position, Vector3 scale, float sin, float cos, BlastParticleData data)
        {
            // Final size combines the base size, the particle's scale and the node's scale. The
            // −0.5 offset centres the sprite on the rotated particle position.
            var size = _size * new Vector2(data.Scale.X * scale.X, data.Scale.Y * scale.Y);

            renderer.DrawGameObject(_texture, _coords,
                position + Nodes.Node.RotateXYOrigin(data.Position * scale, sin, cos),
                size * -0.5f, size, 0f, 1f, data.Color * (alpha * data.Alpha), Color.Black * alpha * data.Alpha, false, 0f, -1, -1, SampleState, 0f, null, false, false, true);
        }

        private void Emit(int amount, int tag)
        {
            for (var i = 0; i < amount; i++)
            {
                var angle = (float)dRandom.NextDouble() * ((float)Math.PI * 2) * i;

                BlastParticleData color;
                color = Allocations.BlastParticles.Take();
                color.Initialized = true;
                color.FromPool = true;
                color.Tag = tag;
                // Start position and drift Vector are drawn separately, each a random fraction of
                // _radius along the angle on each axis.
                color.Position = new Vector3((float)Math.Cos(angle) * _radius * (float)dRandom.NextDouble(), (float)Math.Sin(angle) * _radius * (float)dRandom.NextDouble(), 0f);
                color.LastSpawn = new Vector3(0, 0, 0);
                color.Vector = new Vector3((float)Math.Cos(angle) * _radius * (float)dRandom.NextDouble(), (float)Math.Sin(angle) * _radius * (float)dRandom.NextDouble(), 0f);
                // Scale starts at a random value from 0.8 to 1.8.
                color.Scale = new Vector3(0.8f + (float)dRandom.NextDouble());
                color.Color = _color;
                color.Alpha = 1f;
                // Drift moves by Vector × Speed per second, so 0.5 covers half of Vector each
                // second.
                color.Speed = 0.5f;
                _particles.Add(color);
            }
        }

        public override void Update(ClientTime time)
        {
            // The clock advances before base.Update, so UpdateParticle sees this frame's time when
            // it compares against Blast_Time.
            _time += time.ElapsedSec;
            
            base.Update(time);

            // With every particle removed, the effect finishes and detaches itself, so nothing
            // outside has to remove it.
            if (_particles.Count == 0)
            {
                Finish();
                RemoveFromParent();
            }
                
        }

        protected override BlastParticleData UpdateParticle(BlastParticleData data, ClientTime time, out bool remove)
        {
           
            if (data.Tag == 1)
            {
                var l = _time / 0.75f;
                data.Color = LerpColor(_color, _lerp, l);


                if (_time < Blast_Time)
                {
                    data.Position += data.Vector * (time.ElapsedSec / Blast_Time);

                    if ((data.Position - data.LastSpawn).Length() >= 0.4f)
                    {
                        data.LastSpawn = data.Position;
                        var a = ((float)dRandom.NextDouble() * ((float)Math.PI * 2));
                        var d = Allocations.BlastParticles.Take();
                        d.Initialized = true;
                        d.FromPool = true;
                        d.Tag = 0;
                        d.Position = data.Position;
                        d.Vector = new Vector3((float)Math.Cos(a) * Particle_Diffuse_Radius, (float)Math.Sin(a) * Particle_Diffuse_Radius, 0f);
                        d.LastSpawn = data.Position;
                        d.Scale = new Vector3(1.3f, 1.3f, 1.3f);
                        d.Color = _color;
                        d.Alpha = 1f;
                        d.StartTime = _time;
                        _particles.Add(d);
                    }

                    remove = false;
                }
                else
                {
                    data.Scale -= new Vector3(2.4f, 2.4f, 2.4f) * (time.ElapsedSec / Size_Out_Time);
                    remove = true;
                }
            }
            else
            {
                // After the first phase, a tag 0 particle keeps drifting and fading and also
                // shrinks. It is removed when Alpha reaches zero. For example, a scale of 1.8
                // shrinking at about 2.9 per second reaches zero after roughly 0.62 s, before a
                // fading particle's alpha runs out.
                if (_time >= Blast_Time)
                {
                    data.Life += time.ElapsedSec;
                    // Colour moves from _color toward _lerp as the particle's Life grows relative
                    // to Blast_Time minus StartTime.
                    var l = (data.Life / (Blast_Time - data.StartTime));
                    data.Color = LerpColor(_color, _lerp, l);

                    data.Position += data.Vector * time.ElapsedSec * data.Speed;
                    data.Scale -= new Vector3(1.3f, 1.3f, 1.3f) * (time.ElapsedSec / Size_Out_Time);
                    data.Alpha -= time.ElapsedSec;
                    remove = data.Alpha <= 0;
                }
                else
                {
                    data.Life += time.ElapsedSec;
                    var l = (data.Life / (Blast_Time - data.StartTime));
                    data.Color = LerpColor(_color, _lerp, l);

                    data.Position += data.Vector * time.ElapsedSec * data.Speed;
                    data.Alpha -= time.ElapsedSec;
                    remove = false;
                }
            }

            // Clamps each axis at zero so shrinking can never give a negative scale, which would
            // flip the drawn size.
            data.Scale = new Vector3(Math.Max(0f, data.Scale.X), Math.Max(0f, data.Scale.Y), Math.Max(0f, data.Scale.Z));
            
            return data;
        }

        /// <summary>
        /// Empty override: this system adds no sorting step of its own, so particles stay in list
        /// order.
        /// </summary>
        protected override void SortParticles()
        {
        }
    }
}
