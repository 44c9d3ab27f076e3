/*
 * Snow weather: flakes spawn around the tilemap focus and fade in as they drift down spinning. On
 * the ground they linger for a random time and then fade away. The emission and cap scheme matches
 * rain's, but batches come only every 0.2 s. Life here measures time left on the ground.
 */
using System;
using JalbeVia.Tools;
using FensaLia.Data;
using FensaLia.Darza.Game;
using FensaLia.Darza.Game.ParticleSystems;
using FensaLia.Nodes;
using FensaLia.Graphics;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.ParticleSystems.Weather
{
    public class SnowWeather : WeatherSystem
    {
        protected override int EmitMin
        {
            get { return 1; }
        }

        protected override int EmitMax
        {
            get { return 5; }
        }

        protected override float EmitDelay
        {
            get { return 0.2f; }
        }

        /// <summary>
        /// These speeds are tripled at spawn, so flakes fall at 3 to 9 units per second.
        /// </summary>
        private readonly float min_speed = 1f;
        private readonly float max_speed = 3f;

        private readonly float min_size = 0.2f;
        private readonly float max_size = 0.35f;


        public SnowWeather(World world) : base(world)
        {
            Emitting = true;

            sprites = TextureManager.GetSnowParticles();
        }

        protected override WeatherParticleData UpdateParticle(WeatherParticleData data, ClientTime time, out bool remove)
        {

            if (data.Position.Z > 0f) {

                // Alpha starts at 0 and rises by 2 per second, so a flake is fully visible after
                // about 0.5 s. It may pass 1 slightly on the last step.
                if (data.Alpha < 1f) {
                    data.Alpha += time.ElapsedSec * 2f;
                }

                data.Position.Z -= time.ElapsedSec * data.Speed;
                // Spin rate grows with fall speed at π/9 rad per second for each unit of speed; a
                // speed of 9 spins at π rad/s.
                data.Rotation += (time.ElapsedSec * (float)Math.PI) / 9 * data.Speed;

            }

            // On the ground, Life counts down, and once it is below 1 the alpha follows it, so the
            // fade fills the final second. For example, Life 1.3 holds for 0.3 s and then fades
            // over 1 s.
            if (data.Position.Z <= 0f) {
                data.Life -= time.ElapsedSec;

                if (data.Life < 1f) {
                    data.Alpha = data.Life;
                }
                remove = data.Life <= 0f;
                return data;
            }

            // While a flake is still falling, Life stays at its positive start value, so it is not
            // removed.
            remove = data.Life <= 0f;
            return data;
        }

        protected override void Emit()
        {
            var max = 200;
            if (DarzaWindow.IsMobile) {
                max = 75;
            }


            if (_particles.Count >= max)
                return;

            _particles.Add(GenerateParticle());
        }

        protected override void SortParticles()
        {
        }





        private WeatherParticleData GenerateParticle()
        {
            var range = World.TilesSize.X * .5f;

            var initialX = (float)dRandom.NextDouble(-range, range);
            var initialY = (float)dRandom.NextDouble(-range, range);

            var size = (float)dRandom.NextDouble(min_size, max_size);
            var speed = (float)dRandom.NextDouble(min_speed, max_speed) * 3;


            // The height factor is 1.5, lower than rain's. With TilesSize.Y 20 and an initialY of
            // 0, z is 30.
            var z = (World.TilesSize.Y - initialY) * 1.5f;

            var position = Focus + new Vector3(initialX, initialY, z);

            var data = Allocations.WeatherParticles.Take();


            data.FromPool = true;
            data.Initialized = true;
            data.Position = position;
            data.Size = new Vector2(size);
            // The colour comes from Colors, where the repeated white entries weight the pick
            // toward white.
            data.Color = Colors[dRandom.Next(Colors.Length)];
            data.Rotation = (float)(dRandom.NextDouble() * Math.PI * 2);
            data.Speed = speed;
            // Each flake stays 1 to 1.5 s on the ground before it disappears.
            data.Life = (float)dRandom.NextDouble(1,1.5);
            data.Sprite = dRandom.Next(sprites.Length);
            data.Alpha = 0;

            return data;
        }

        private static Color[] Colors = new Color[]
        {
            ColorUtils.GetColor("#94d3e6"),
            ColorUtils.GetColor("#94d3e6"),
            ColorUtils.GetColor("#8cb4cc"),
            ColorUtils.GetColor("#8cb4cc"),
            ColorUtils.GetColor("#d6e4eb"),
            ColorUtils.GetColor("#d6e4eb"),
            ColorUtils.GetColor("#d6e4eb"),
            Color.White,
            Color.White,
            Color.White,
            Color.White,
            Color.White,
            Color.White,
            Color.White,
            Color.White,
            Color.White,
            Color.White,
            Color.White,
            Color.White,
            Color.White,
            Color.White
        };
    }





}
