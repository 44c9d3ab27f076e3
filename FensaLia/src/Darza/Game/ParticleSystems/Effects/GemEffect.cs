/*
 * Emits a one-off burst of 50 brightened square particles that fly outward from the origin and
 * then fade out by shrinking. They use the given colours, or red and dark red when none are given.
 * Each particle keeps a phase string in State and reuses Rotation as a timer. The launch phase
 * ends when that timer reaches 0.2. The second phase shrinks the particle at its own rate, slows
 * its outward drift and lifts it in Z until its scale reaches zero, which removes it.
 */
using FensaLia.Darza.Game.Objects;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using JalbeVia.Structures;
using JalbeVia.Tools;
using Microsoft.Xna.Framework;
using System;

using FensaLia.Darza.Game.ParticleSystems.Effects.Data;

namespace FensaLia.Darza.Game.ParticleSystems.Effects
{
    public class GemEffect : ParticleSystem<ParticleData>
    {
        private Vector2 _size;
        private GameTexture _texture;
        private Rectangle _coords;

        private GameObject _obj;
        private Color[] _colors;

        protected override bool InWorldSpace => false;

        public GemEffect(GameObject obj, float size, Color[] colors)
        {
            _obj = obj;

            if (colors != null)
                _colors = colors;
            else
                _colors = GetColors();

            var tex = TextureManager.GetParticle(Particle.Square);
            _texture = tex.Texture;
            _coords = tex.Coords;
            // Sizes are clamped to at least twice the default, so size 1 and size 2 draw at the
            // same size.
            _size = new Vector2(Default_Particle_Size, Default_Particle_Size) * Math.Max(size, 2f);

            for(var i = 0; i < 50; i++)
            {
                Emit();
            }
        }

        #region GemEffect
        /// <summary>
        /// Always returns red and dark red.
        /// </summary>
        private Color[] GetColors()
        {
            Color[] ret = null;
            if (ret == null)
                ret = new[] { Color.Red, Color.DarkRed };

            return ret;
        }
        #endregion

        private void Emit()
        {
            var newAngle = dRandom.NextFloat() * MathHelper.TwoPi;
            // Each particle gets its own outward speed between 2 and 4 units per second at a
            // random angle.
            var radius = dRandom.NextFloat(2f, 4f);
            var move = new Vector3(
                MathF.Cos(newAngle) * radius,
                MathF.Sin(newAngle) * radius,
                0f);
            var particle = Allocations.BasicParticles.Take();

            particle.FromPool = true;
            particle.Color = ColorUtils.BrightenColor(
                _colors[dRandom.Next(_colors.Length)],
                1.3f);
            particle.Position = Vector3.Zero;
            particle.Scale = new Vector3(.5f, .5f, .5f);
            particle.Vector = move;
            particle.Alpha = 1f;
            // Fps is used as the shrink rate in phase 2. Starting from scale 0.5, a particle lasts
            // 0.5 / Fps seconds there, from 0.5 s at Fps 1 to 2.5 s at Fps 0.2.
            particle.Fps = dRandom.NextFloat(0.2f, 1f);
            particle.State = "1";
            _particles.Add(particle);
        }

        protected override ParticleData UpdateParticle(ParticleData data, ClientTime time, out bool remove)
        {
            // Applied in both phases, so in phase 1 the particle moves by Vector twice per update.
            data.Position += data.Vector * time.ElapsedSec;
            if(data.State == "1" && data.Rotation >= .2f)
            {
                // Jumping Rotation to 1 makes phase 2's drift factor start at 0.1 / 1. As Rotation
                // grows at 5 per second, the factor shrinks and the particle coasts to a stop
                // while rising faster.
                data.Rotation = 1f;
                data.State = "2";
            }
            switch (data.State)
            {
                case "1":
                    data.Rotation += time.ElapsedSec;
                    data.Position += data.Vector * time.ElapsedSec;
                    break;
                case "2":
                    data.Rotation += time.ElapsedSec * 5f;
                    data.Position += data.Vector * time.ElapsedSec * (.1f / data.Rotation);
                    data.Scale -= Vector3.One * time.ElapsedSec * data.Fps;
                    data.Position.Z += time.ElapsedSec * data.Rotation * 5f;
                    break;
            }
            remove = data.Scale.X <= 0f;
            return data;
        }

        protected override void DrawParticleGameObject(GameRenderer renderer, float alpha, Vector3 position, Vector3 scale, float sin, float cos, ParticleData data)
        {
            var siz = _size * new Vector2(data.Scale.X * scale.X, data.Scale.Y * scale.Y);
            renderer.DrawGameObject(
                            _texture,
                            _coords,
            position + RotateXYOrigin(data.Position * scale, sin, cos), siz * -.5f, siz, 0f, 1f,
                            data.Color * (alpha * data.Alpha),
                            Color.Black * alpha * data.Alpha,
                            false, 0, -1, -1, SampleState, 0f);
        }

        protected override void SortParticles()
        {

        }

        /// <summary>
        /// Only defers to the base; the effect does not reposition itself onto _obj.
        /// </summary>
        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
        }
    }
}
