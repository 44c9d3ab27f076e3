/*
 * Draws square particles that appear on a ring around the effect, fade in, stream toward the
 * center, then spiral upward around it, for a set duration. LateUpdate emits one particle every
 * SpawnSpeed seconds. Each particle steps through Spawn, Move, Rise and Die in UpdateParticle,
 * with data.Duration used first as its capture radius and then as its orbit radius, and Rotation
 * as its orbit angle. Once the shared _lifeTimer passes _duration, every particle fades at 4 per
 * second; one second later Update calls Finish and removes the system.
 */
using JalbeVia.Geometry;
using JalbeVia.Tools;
using FensaLia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Map;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using System;

namespace FensaLia.Darza.Game.ParticleSystems.Effects
{
    public class ChargeUpEffect : ParticleSystem<ParticleData>
    {
        private float _lifeTimer;
        private float _spawnTimer;

        private readonly GameTexture _texture;
        private readonly Rectangle _coords;

        private GameObject _obj;
        private float _radius;
        private float _duration;
        private Color[] _colors;

        #region Properties

        /// <summary>
        /// These public values are read on every Emit, so changing them affects only particles
        /// spawned afterward.
        /// </summary>
        public float MaxScale = 2;
        public float MinScale = 1;
        public float SpawnSpeed = 0.05f;

        public float MoveSpeedMax = 0.5f;
        public float MoveSpeedMin = 0.25f;

        public float RotateRadiusMin = 0.5f;
        public float RotateRadiusMax = 1f;

        #endregion

        public ChargeUpEffect(GameObject obj, float radius, float duration, Color[] colors)
        {
            _obj = obj;
            _radius = radius;
            _duration = duration;

            if (colors != null)
            {
                _colors = colors;
            }
            else
            {
                _colors = GetColors();
            }
    

            Sprite sprite = TextureManager.GetParticle(Particle.Square);

            _texture = sprite.Texture;
            _coords = sprite.Coords;
        }

        private Color[] GetColors()
        {
            Color[] colors = null;

            Object3d object3d = _obj as Object3d;
            // Colors come from a random sprite for an Object3d or from the current animation frame
            // otherwise. A null object, or a sprite without colors, falls back to red and dark
            // red.
            Sprite sprite = object3d != null ? object3d.GetRandomSprite() : _obj?.CurrentAnimation.Current;

            if (sprite != null)
            {
                colors = sprite.Colors;
            }

            if (colors == null)
            {
                colors = new Color[] { Color.Red, Color.DarkRed };
            }
            return colors;
        }

        public override void Update(ClientTime time)
        {
            _lifeTimer += time.ElapsedSec;

            base.Update(time);

            // The extra second after _duration is longer than the 0.25 s the 4-per-second fade
            // needs to take a particle from full alpha to zero.
            if (_lifeTimer >= _duration + 1)
            {
                Finish();
                RemoveFromParent();
            }
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);

            // _spawnTimer starts at zero, so the first LateUpdate emits. The default 0.05 s gives
            // about 20 particles per second, never more than one per frame.
            _spawnTimer -= time.ElapsedSec;

            if (_spawnTimer <= 0)
            {
                Emit();
                _spawnTimer = SpawnSpeed;
            }
        }

        public void Emit()
        {
            // Spawn distance is 25% to 100% of the radius. With the default move range the speed
            // is 2.5 to 5 units per second.
            float length = dRandom.NextFloat(_radius * 0.25f, _radius),
                  angle = dRandom.NextFloat(0, (float)(Math.PI * 2)),
                  speed = dRandom.NextFloat(MoveSpeedMin, MoveSpeedMax) * 10;

            ParticleData data = Allocations.BasicParticles.Take();

            data.FromPool = true;

            data.Alpha = 0;

            data.Position = new Vector3((float)Math.Cos(angle) * length, (float)Math.Sin(angle) * length, 0);

            // Uniform scale of 1 to 2 times the default particle size, used directly as the drawn
            // size.
            data.Scale = new Vector3(dRandom.NextFloat(MinScale, MaxScale) * Default_Particle_Size);

            data.Color = _colors[dRandom.Next(_colors.Length)];

            data.State = "Spawn";
            // The velocity points from the spawn point back toward the center.
            data.Vector = -new Vector3((float)Math.Cos(angle), (float)Math.Sin(angle), 0) * speed;
            // Capture radius of 0.5 to 1: the particle leaves Move once its XY distance drops to
            // this value.
            data.Duration = dRandom.NextFloat(RotateRadiusMin, RotateRadiusMax);

            _particles.Add(data);
        }

        protected override void DrawParticleGameObject(GameRenderer renderer, float alpha, Vector3 position, Vector3 scale, float sin, float cos, ParticleData data)
        {
            GameTexture texture = _texture;
            Rectangle coords = _coords;

            Vector2 size = new Vector2(data.Scale.X * scale.X, data.Scale.Y * scale.Y);

            renderer.DrawGameObject(texture, coords, position + Node.RotateXYOrigin(data.Position * scale, sin, cos), size * -0.5f, size, 0, 1, data.Color * (alpha * data.Alpha), Color.Black * alpha * data.Alpha);
        }

        protected override ParticleData UpdateParticle(ParticleData data, ClientTime time, out bool remove)
        {
            switch (data.State)
            {
                case "Spawn":
                    // Fades in at 2 per second and reaches full alpha after 0.5 s. After _duration
                    // the net rate is 2 - 4 = -2, so a particle spawned then has alpha at or below
                    // zero after its first update and is removed.
                    data.Alpha += time.ElapsedSec * 2;

                    if (data.Alpha >= 1)
                        data.State = "Move";

                    if (_lifeTimer >= _duration)
                    {
                        data.Alpha -= time.ElapsedSec * 4;
                    }

                    break;

                case "Move":
                    data.Position += data.Vector * time.ElapsedSec;

                    float length = Utils.Length(data.Position.X, data.Position.Y);

                    // Within 5 units of the center the particle starts lifting at 0.5 units per
                    // second.
                    if (length < 5)
                        data.Position.Z += time.ElapsedSec * 0.5f;

                    // Duration takes the exact current distance and Rotation the current angle, so
                    // the orbit in Rise continues from where the particle is.
                    if (length <= data.Duration)
                    {
                        data.State = "Rise";
                        data.Duration = length;
                        data.Rotation = (float)Math.Atan2(data.Position.Y, data.Position.X);
                    }

                    if (_lifeTimer >= _duration)
                    {
                        data.Alpha -= time.ElapsedSec * 4;
                    }

                    break;

                case "Rise":
                    data = Move(data, time);

                    // Above height 10 the particle keeps spiralling in Die while fading at 2 per
                    // second, or 0.5 s from full alpha.
                    if (data.Position.Z > 10)
                        data.State = "Die";

                    if (_lifeTimer >= _duration)
                    {
                        data.Alpha -= time.ElapsedSec * 4;
                    }

                    break;

                case "Die":
                    data = Move(data, time);

                    if (_lifeTimer >= _duration)
                    {
                        data.Alpha -= time.ElapsedSec * 4;
                    }
                    else
                    {
                        data.Alpha -= time.ElapsedSec * 2;
                    }

                    break;
            }

            remove = data.Alpha <= 0;

            return data;
        }

        private ParticleData Move(ParticleData data, ClientTime time)
        {
            float riseSpeed = 2;

            // Fps accumulates time spent orbiting, so the climb speeds up: the lift per second is
            // 2 times that accumulated time.
            data.Fps += time.ElapsedSec;

            float rotationSpeed = data.Duration;

            // This reduces to 1.8·dt / radius radians, a tangential speed of 1.8 units per second;
            // at radius 0.5 that is 3.6 radians per second.
            double radians = riseSpeed * time.ElapsedSec * 0.9f / (rotationSpeed * (float)Math.PI * 2) * (Math.PI * 2);

            Angle a = new Angle(data.Rotation, true);

            data.Rotation = a.AddRadians((float)radians).Radians;

            // XY is rebuilt on the circle of radius Duration while Z carries over.
            GamePoint position = a.Position * data.Duration;
            data.Position = new Vector3(position.X, position.Y, data.Position.Z);

            data.Position.Z += riseSpeed * time.ElapsedSec * data.Fps;

            return data;
        }

        protected override void SortParticles()
        {

        }
    }
}
