/*
 * Draws a ring of circle particles that grows outward from a point, orbits while each particle's
 * life lasts, then breaks away and fades, plus optional icons that appear at random points on the
 * rim. The constructor emits the whole ring once, and Update adds one icon per interval while the
 * shared _totalTime is below _life. UpdateParticle moves each particle by its Tag, 0 for ring
 * circles and 1 for icons, and DrawParticleGameObject picks the texture rectangle by the same Tag.
 * Both kinds of particle are taken from the Allocations.GuildBannerParticles pool.
 */
using System;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.ParticleSystems.Effects.Data;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using JalbeVia.Geometry;
using JalbeVia.Structures;
using JalbeVia.Tools;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.ParticleSystems.Effects
{
    /// <summary>
    /// Ring of circles that expands to the radius and orbits, then scatters and fades; can also
    /// release rising icons while _life has not run out.
    /// </summary>
    public class GuildBannerEffect : ParticleSystem<GuildBannerParticle>
    {
        private readonly Color _color;
        private readonly Rectangle _coords;
        /// <summary>
        /// Colour that circles shift toward once they leave the orbit and fade.
        /// </summary>
        private readonly Color _lerp;
        /// <summary>
        /// With the default of -1, ring particles get a negative Life, so they never speed up or
        /// leave the orbit, and no icons are emitted.
        /// </summary>
        private readonly float _life;
        private readonly Vector3 _pos;
        private readonly float _radius;
        private readonly Vector2 _size;
        /// <summary>
        /// Starting orbit speed for each ring particle; it is zero and is only replaced once a
        /// particle's Life is positive.
        /// </summary>
        private readonly float _speed;
        private readonly GameTexture _texture;
        /// <summary>
        /// Set only when an AoeParticles value is given; icons are drawn from _texture using this
        /// rectangle.
        /// </summary>
        private readonly Rectangle _particleCoords;
        private readonly bool _hasParticles;

        private const float Alpha_Threshold = .98f;
        /// <summary>
        /// Icons are emitted every 0.25 s while the effect is within its life.
        /// </summary>
        private static float TimePerParticle => .25f;

        /// <summary>
        /// Seconds since creation, compared against _life both in Update and in the icon fade.
        /// </summary>
        private float _totalTime;
        /// <summary>
        /// Countdown to the next icon; it starts at zero, so the first icon appears on the first
        /// update that qualifies.
        /// </summary>
        private float _time;

        public GuildBannerEffect(Vector3 pos, float radius, Color color, Color lerpColor, float life = -1f, AoeParticles particles = 0)
        {
            // Ring circles and icons are both drawn from this texture.
            var tex = TextureManager.GetParticle(Particle.Circle);
            _texture = tex.Texture;
            _coords = tex.Coords;
            _size = new Vector2(Default_Particle_Size, Default_Particle_Size) * 0.9f;
            _radius = radius;
            _pos = pos;
            _color = color;
            _speed = 0f;
            _life = life;
            _lerp = lerpColor;

            if (particles != 0)
            {
                _hasParticles = true;
                var p = TextureManager.GetAoeParticle(particles);
                _particleCoords = p.Coords;
            }

            // 36 circles per 3.6 units of radius, halved with fast graphics.
            int count = (int)(36f * (radius / 3.6f));
            // Example: radius 7.2 gives 72 circles, or 36 with fast graphics.
            if (GameRenderer.Fast_Graphics)
                count = (int)(18f * (radius / 3.6f));

            Emit(count, 0);
        }

        protected override void DrawParticleGameObject(GameRenderer renderer, float alpha, Vector3 position, Vector3 scale, float sin, float cos, GuildBannerParticle data)
        {
            // Tag 0 marks a ring circle; any other tag uses the icon rectangle.
            var rect = data.Tag == 0 ? _coords : _particleCoords;
            // Per-particle scale is combined with the system scale on X and Y only; Z does not
            // affect size.
            var siz = _size * new Vector2(data.Scale.X * scale.X, data.Scale.Y * scale.Y);
            // The origin of minus half the size centres the sprite on the rotated position; both
            // colours are multiplied by the system alpha and the particle alpha.
            renderer.DrawGameObject(_texture, rect, position + RotateXYOrigin(data.Position * scale, sin, cos),
                siz * -.5f, siz, 0f, 1f,
                data.Color * (alpha * data.Alpha),
                Color.Black * alpha * data.Alpha,
                false, 0, -1, -1, SampleStates.Point, 0f);
        }

        public override void Update(ClientTime time)
        {
            base.Update(time);
            _totalTime += time.ElapsedSec;
            _time -= time.ElapsedSec;
            // With the default life of -1 this is never true, so no icons are emitted.
            if (_hasParticles && _time <= 0 && _totalTime < _life)
            {
                Emit(1, 1);
                // Resetting rather than subtracting means a long frame still emits only one icon.
                _time = TimePerParticle;
            }
        }

        private void Emit(int amount, int tag)
        {
            if (tag == 1)
            {
                // Icons start at a random point on the rim at full _radius and rise from there.
                var radians = (float)dRandom.NextDouble() * ((float)Math.PI * 2);
                var angle = new Angle(radians, true);
                var particle = Allocations.GuildBannerParticles.Take();

                particle.Initialized = true;
                particle.FromPool = true;
                particle.Tag = tag;
                // Icon Life counts up from zero, unlike ring Life, which counts down.
                particle.Life = 0f;
                particle.Position = new Vector3(angle.Position.X, angle.Position.Y, 0) * _radius;
                // One random value is added to all three components, so icons are scaled evenly
                // between 3 and 4.
                particle.Scale = new Vector3(3, 3, 3) + new Vector3((float)dRandom.NextDouble());
                particle.Color = Color.White;
                particle.Alpha = 0;

                _particles.Add(particle);
            }
            else
            {
                for (var i = 0; i < amount; i++)
                {
                    // Angles are evenly spaced; with 36 particles, each is 10 degrees from the
                    // next.
                    var radians = i / (float)amount * ((float)Math.PI * 2);
                    var particle = Allocations.GuildBannerParticles.Take();

                    particle.Initialized = true;
                    particle.FromPool = true;
                    // Ring particles start at the centre and are placed at CurrentRadius by
                    // UpdateParticle.
                    particle.Position = Vector3.Zero;
                    particle.Scale = new Vector3(1 + (float)dRandom.NextDouble());
                    // Each circle gets a slightly different shade, with a darkening factor between
                    // 0.7 and 1.
                    particle.Color = ColorUtils.DarkenColor(_color, 0.7f + 0.3f * (float)dRandom.NextDouble());
                    particle.Alpha = 0f;
                    particle.Angle = new Angle(radians, true);
                    particle.Life = _life;
                    particle.Speed = _speed;

                    _particles.Add(particle);
                }
            }
        }

        protected override GuildBannerParticle UpdateParticle(GuildBannerParticle data, ClientTime time, out bool remove)
        {
            if (data.Tag == 1)
            {
                data.Life += time.ElapsedSec;
                // Icons rise 1.15 units per second.
                data.Position.Z += time.ElapsedSec * 1.15f;

                // When the effect's life is over, icons fade linearly instead of following the
                // in/out curve.
                if (_totalTime >= _life)
                    data.Alpha -= time.ElapsedSec;
                else if (data.Life < 0.5f)
                    data.Alpha = NodeAction.ModifyStep(data.Life / 0.5f, StepModifier.EaseOut);
                else if (data.Life > 0.5f)
                    data.Alpha = NodeAction.ModifyStep(1 - (data.Life - 0.5f) / 0.5f, StepModifier.EaseIn);

                // Icons live one second; at a Life of exactly 0.5 neither fade branch runs and
                // alpha stays as it was.
                remove = data.Life >= 1f;
            }
            else
            {
                // Alpha is changed on a local copy and written back at the end, where it also
                // decides removal.
                var alpha = data.Alpha;

                // The ring reaches full radius in 1/2.25, about 0.44 s, then stays clamped.
                data.CurrentRadius += time.ElapsedSec * _radius * 2.25f;
                if (data.CurrentRadius > _radius)
                    data.CurrentRadius = _radius;

                if (!data.End)
                {
                    // Fades in at 3 per second, reaching full alpha in about 0.33 s; after End it
                    // only falls.
                    alpha += time.ElapsedSec * 3f;
                    if (alpha > 1f)
                        alpha = 1f;
                }

                // With a Life of zero or less this block is skipped, so Speed keeps its value from
                // Emit. Example with _life 10: at Life 5 the speed is 7.5, and at Life 1 it is
                // 13.5.
                if (data.Life > 0f)
                {
                    // A life of 240 gives a constant speed; otherwise speed rises from 0 towards
                    // 15 as the particle's life runs down.
                    if ((int)_life == 240)
                        data.Speed = 3f;
                    else
                        data.Speed = ((_life - data.Life) / _life) * 15;
                    // Once Life drops below zero this block is no longer entered, so End is set
                    // only once.
                    data.Life -= time.ElapsedSec;

                    // When its life expires the particle leaves the orbit and drifts off in a
                    // random direction.
                    if (data.Life < 0f)
                    {
                        data.End = true;
                        // A new random angle replaces the orbit angle and from now on only gives
                        // the drift direction.
                        data.Angle = new Angle((float)dRandom.NextDouble() * ((float)Math.PI * 2), true);
                    }
                }

                if (data.End)
                {
                    // Drifts one unit per second while alpha drops by one per second, so the
                    // particle is removed within about a second of leaving the orbit.
                    data.Position += new Vector3(data.Angle.Position.X, data.Angle.Position.Y, 0) * time.ElapsedSec;
                    // The lerp amount, 1.6 - alpha, starts at 0.6 for a fully visible particle and
                    // reaches 1.6 as it vanishes.
                    alpha -= time.ElapsedSec;
                    // The colour shifts toward the lerp colour as the particle fades.
                    data.Color = LerpColor(_color, _lerp, 1.6f - alpha);
                }
                else
                {
                    // Converts linear speed into an angle step at the current radius, i.e. speed *
                    // 0.9 / CurrentRadius radians.
                    var speed = (data.Speed * time.ElapsedSec * 0.9) / (data.CurrentRadius * ((float)Math.PI * 2)) * ((float)Math.PI * 2);
                    // Example: speed 3 at radius 3 over a 1/60 s frame turns by 0.015 radians.
                    data.Angle = data.Angle.AddRadians((float)speed);
                    var pos = data.Angle.Position * data.CurrentRadius;
                    data.Position = new Vector3(pos.X, pos.Y, 0);
                }
                data.Alpha = alpha;
                remove = alpha <= 0f;
            }
            return data;
        }

        /// <summary>
        /// Overridden with an empty body, so this system does no sorting of its own.
        /// </summary>
        protected override void SortParticles()
        {
        }
    }
}
