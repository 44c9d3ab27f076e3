/*
 * Produces a brief spray of square particles where a projectile hits, coloured from the target's
 * sprite and the projectile's sprite. Particles start near a fixed point below the origin with
 * random jitter. When a target object exists, they fly back along the projectile's reverse
 * direction, at a speed based on the projectile's speed. Each particle shrinks and fades over 0.4
 * s and is then removed. Once none remain, Update finishes the effect and detaches it. LateUpdate
 * keeps the effect on the target, or on the projectile when there is no target, so at least one of
 * the two must be non-null.
 */
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Map;
using FensaLia.Darza.Game.ParticleSystems.Effects.Data;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using JalbeVia.Geometry;
using JalbeVia.Structures;
using JalbeVia.Tools;
using Microsoft.Xna.Framework;
using System;

namespace FensaLia.Darza.Game.ParticleSystems.Effects
{
    public class HitEffect : ParticleSystem<BlastParticleData>
    {
        private const float Scale_Min = 1.4f;
        private const float Scale_Range = 0.8f;
        private const float Scale_Down_Speed = 0.4f;
        private const float Particle_Speed_Min = 1.4f;
        private const float Particle_Speed_Range = 1f;
        private readonly GameTexture _texture;
        private readonly Rectangle _coords;
        private readonly Vector2 _size;

        private float _time;

        private static Vector3 StartPos = new Vector3(0, 0, -0.25f);

        private readonly GameObject _obj;
        private readonly Projectile _proj;
        private readonly double _angle;
        /// <summary>
        /// A MaxSpeed of -1 falls back to Speed; with no projectile this stays 0 and particles only
        /// get the jitter from Emit scaled by 0, so they stay still.
        /// </summary>
        private readonly float _speed;

        /// <summary>
        /// Palette that particles pick from at random; Emit may replace it with the red fallback.
        /// </summary>
        private Color[] colors;

        public HitEffect(GameObject obj, Projectile proj)
        {
            GameObjectRender = true;
            _obj = obj;
            _proj = proj;
            if (proj != null)
            {
                _angle = proj.Angle;
                _speed = (float)(proj.Desc.MaxSpeed != -1 ? proj.Desc.MaxSpeed : proj.Desc.Speed);
            }

            var particle = TextureManager.GetParticle(Particle.Square);
            _texture = particle.Texture;
            _coords = particle.Coords;
            _size = new Vector2(Default_Particle_Size, Default_Particle_Size);

            colors = GetColors();

            var count = dRandom.Next(7, 10);
            if (GameRenderer.Fast_Graphics)
                count = dRandom.Next(2, 4);
            Emit(count, 0);
        }

        protected override void DrawParticleGameObject(GameRenderer renderer, float alpha, Vector3 position, Vector3 scale, float sin, float cos, BlastParticleData data)
        {
            var siz = _size * new Vector2(data.Scale.X * scale.X, data.Scale.Y * scale.Y);

            renderer.DrawGameObject(_texture, _coords, position + RotateXYOrigin(data.Position * scale, sin, cos), siz * -.5f, siz, 0f, 1f,
                            data.Color * (alpha * data.Alpha),
                            Color.Black * alpha * data.Alpha,
                            false, 0f, -1, -1, SampleState, 0f);
        }

        /// <summary>
        /// Sprite colours come first, then projectile colours. A sprite with 3 colours and a
        /// projectile with 2 gives 5 entries. Characters, and any case that yields no colours, get
        /// red and dark red instead.
        /// </summary>
        private Color[] GetColors()
        {
            Color[] ret = null;
            Sprite sprite;
            if (_obj is Object3d obj)
                sprite = obj.GetRandomSprite();
            else
                sprite = _obj?.CurrentAnimation.Current;
            if (sprite == null)
                ret = _proj?.CurrentAnimation.Current.Colors ?? new Color[0];
            else
            {
                ret = sprite.Colors;
                if (_proj == null)
                    ret = sprite.Colors;
                else
                {
                    // Array.Resize allocates a larger array and copies the sprite colours into it,
                    // so the sprite's own array is not changed by the copy that follows.
                    Array.Resize(ref ret, sprite.Colors.Length + _proj.CurrentAnimation.Current.Colors.Length);
                    Array.Copy(_proj.CurrentAnimation.Current.Colors, 0, ret, sprite.Colors.Length, _proj.CurrentAnimation.Current.Colors.Length);
                }
            }
            if (ret.Length == 0 || _obj is Darza.Game.Objects.Entities.Character)
                ret = new[] { Color.Red, Color.DarkRed };

            return ret;
        }

        private void Emit(int amount, int tag)
        {
            if ((colors.Length == 0) || _obj is Darza.Game.Objects.Entities.Character)
                colors = new[] { Color.Red, Color.DarkRed };

            var angle = _angle;
            // Turns the spray around by π so it heads back toward where the projectile came from.
            if (_obj != null)
                angle += Math.PI;

            for (var i = 0; i < amount; i++)
            {
                var particle = Allocations.BlastParticles.Take();
                var scale = 1.75f;
                if (_proj != null)
                    scale = _proj.ObjSize * 2.2f;

                particle.Initialized = true;
                particle.FromPool = true;
                particle.Tag = tag;
                particle.Position = StartPos + new Vector3((float)dRandom.NextDouble(-0.1f, 0.1f), (float)dRandom.NextDouble(-0.1f, 0.1f), 0);
                // Each axis uses the direction's cos or sin plus a jitter in [-1, 1), scaled by
                // speed / 6. For speed 12 the base drift is 2 units per second, with up to ±2
                // added on each axis.
                particle.Vector = new Vector3(
                    _speed / 6f * ((float)Math.Cos(angle) + (((float)dRandom.NextDouble() - 0.5f) * 2)),
                    _speed / 6f * ((float)Math.Sin(angle) + (((float)dRandom.NextDouble() - 0.5f) * 2)),
                    0f);
                particle.Scale = new Vector3(scale, scale, scale);
                particle.Color = colors[dRandom.Next(colors.Length)];
                particle.Alpha = 1f;
                particle.OriginalScale = scale;
                // Every particle lives exactly Scale_Down_Speed (0.4 s).
                particle.Life = Scale_Down_Speed;
                _particles.Add(particle);
            }
        }

        public override void Update(ClientTime time)
        {
            _time += time.ElapsedSec;

            base.Update(time);

            // Checked after base.Update, which runs UpdateParticle and drops expired particles, so
            // removal happens on the frame the last one expires.
            if (_particles.Count == 0)
            {
                Finish();
                RemoveFromParent();
            }
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);

            Position = _obj?.Position ?? _proj.Position;

            // For Object3d targets, the projectile's position is preferred over the target's
            // whenever a projectile exists.
            if (_obj is Object3d && _proj != null)
                Position = _proj.Position;

            // The height is ObjSize × 0.4, using the target's size when present. ObjSize 2 puts
            // the effect at Z = 0.8.
            Position.Z = (_obj?.ObjSize ?? _proj.ObjSize) * Scale_Down_Speed;
        }

        protected override BlastParticleData UpdateParticle(BlastParticleData data, ClientTime time, out bool remove)
        {
            data.Position += data.Vector * time.ElapsedSec;
            data.Life -= time.ElapsedSec;
            // The life ratio runs from 1 down to 0. At life 0.2 the ratio is 0.5, and the ease-in
            // value drives both scale and alpha, so size and opacity fall together.
            var siz = NodeAction.ModifyStep(data.Life / Scale_Down_Speed, StepModifier.EaseIn);
            var scale = data.OriginalScale * siz;
            data.Scale = new Vector3(scale, scale, scale);
            data.Alpha = siz;
            remove = data.Life <= 0;
            return data;
        }

        protected override void SortParticles()
        {
        }
    }
}
