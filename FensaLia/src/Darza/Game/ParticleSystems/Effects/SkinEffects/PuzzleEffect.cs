/*
 * Spawns spinning puzzle-piece sprites around the owner in world space, more often while the owner
 * moves. Update emits three pieces every 0.2 s if the owner moved on the previous update, and
 * every 1.5 s if it stood still. It then compares the owner's X and Y with the stored position to
 * set _moving for the next update. Each piece fades in while spinning up, then slows, turns the
 * other way and fades out.
 */
using JalbeVia.Tools;
using FensaLia.Data;
using FensaLia.Graphics;
using Microsoft.Xna.Framework;
using PoolSharp;
using System;

namespace FensaLia.Darza.Game.ParticleSystems.Effects.SkinEffects
{
    public class PuzzleEffect : ParticleSystem<ParticleData>
    {
        private const float Welretix_Size = 0.25f;

        private readonly GameTexture _texture;
        private readonly Rectangle[] _coords;

        private readonly Vector2 _size;

        /// <summary>
        /// _time accumulates elapsed seconds; _prevTime holds its value at the last emission.
        /// </summary>
        private float _time;
        private float _prevTime;
        private Vector3 _oldPosition;
        private bool _moving;

        protected override bool InWorldSpace => true;

        public PuzzleEffect()
        {
            GameObjectRender = true;
            _coords = new Rectangle[9];
            _texture = TextureManager.GetParticle(Particle.Puzzle).Texture;

            for (int i = 0; i < _coords.Length; i++)
            {
                _coords[i] = TextureManager.GetParticle(Particle.Puzzle0 + i).Coords;
            }

            _size = new Vector2(Welretix_Size, Welretix_Size);

            Emit(3, 0);
        }

        public override void Update(ClientTime time)
        {
            base.Update(time);

            _time += time.ElapsedSec;

            // At this point _moving still holds the result from the previous update, because it is
            // recomputed below.
            if (_moving)
            {
                if (_time - _prevTime > 0.2f)
                {
                    Emit(3, 0);
                    _prevTime = _time;
                }
            } else if (_time - _prevTime > 1.5f)
            {
                Emit(3, 0);
                _prevTime = _time;
            }

            _moving = false;

            // Without an Owner, _moving stays false and emission falls back to the 1.5 s interval.
            if (Owner != null)
            {
                if (Math.Abs(_oldPosition.X - Owner.Position.X) > Float_Tolerance)
                {
                    _moving = true;
                }

                if (Math.Abs(_oldPosition.Y - Owner.Position.Y) > Float_Tolerance)
                {
                    _moving = true;
                }

                _oldPosition = Owner.Position;
            }
        }

        protected override void DrawParticleGameObject(GameRenderer renderer, float alpha, Vector3 position, Vector3 scale, float sin, float cos, ParticleData data)
        {
            var pos = Nodes.Node.RotateXYOrigin(data.Position * scale, sin, cos);
            var size = _size *
                new Vector2(data.Scale.X * scale.X, data.Scale.Y * scale.Y);

            renderer.DrawGameObject(_texture, _coords[data.Tag], position + pos, size * -0.5f, size, (float)Math.Sin(data.Rotation), (float)Math.Cos(data.Rotation), data.Color * (alpha * data.Alpha), Color.Black * alpha * data.Alpha, false);
        }

        private void Emit(int amount, int tag)
        {
            // Picks one of three rows of three frames. If Next(3) returns 2, j is 6 and the tags
            // are 6, 7 and 8, so an amount of 3 keeps Tag inside the nine coordinates.
            var j = dRandom.Next(3) * 3;
            for (int i = 0; i < amount; i++)
            {
                var data = Allocations.BasicParticles.Take();

                data.Initialized = true;
                data.FromPool = true;

                data.Tag = j + i;

                data.Position = new Vector3(
                    (float)dRandom.NextDouble() - 0.5f, (float)dRandom.NextDouble() - 0.5f,
                    (float)dRandom.NextDouble() - 0.5f);

                data.Scale = new Vector3(1f, 1f, 1f);

                data.Color = Color.White;

                data.Alpha = 0f;

                data.State = "Spin";

                data.Duration = 0f;

                // Fps serves here as the rotation added on each update, not as a frame timer.
                data.Fps = 0f;

                _particles.Add(data);
            }
        }

        protected override ParticleData UpdateParticle(ParticleData data, ClientTime time, out bool remove)
        {
            var alpha = data.Alpha;

            switch(data.State)
            {
                case "Spin":
                    {
                        // Alpha rises by 3 per second and is not clamped. By the switch to
                        // Backward Spin, about 0.5 s in, it has reached about 1.5.
                        alpha += time.ElapsedSec * 3f;

                        if (data.Fps < 0.01f)
                        {
                            data.Fps += time.ElapsedSec * 0.02f;
                            data.Rotation += data.Fps;
                        } else
                        {
                            data.State = "Backward Spin";
                        }

                        break;
                    }
                case "Backward Spin":
                    {
                        // Fps falls back at the same 0.02 per second. The rotation slows, stops
                        // after about 0.5 s and then turns the other way while the piece fades.
                        data.Fps -= time.ElapsedSec * 0.02f;
                        data.Rotation += data.Fps;

                        if (data.Fps < 0f)
                        {
                            alpha -= time.ElapsedSec * 3f;
                        }

                        break;
                    }
            }

            data.Alpha = alpha;
            // A new piece is not removed on its first update, because Spin raises alpha above 0
            // first, unless ElapsedSec is 0.
            remove = alpha <= 0f;

            return data;
        }

        protected override void SortParticles()
        {
        }
    }
}
