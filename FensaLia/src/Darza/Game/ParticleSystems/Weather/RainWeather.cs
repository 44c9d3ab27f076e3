/*
 * Rain weather: drops spawn around the tilemap focus, high above the ground, fall quickly and fade
 * out near the ground. WeatherSystem's Update calls Emit in batches every EmitDelay, and each Emit
 * adds at most one drop, up to a cap. Life stays at −1 while a drop falls freely. Once fading
 * starts, Life copies the alpha, which makes the drop removable when it reaches the ground.
 */
using JalbeVia.Tools;
using FensaLia.Data;
using FensaLia.Darza.Game;
using FensaLia.Darza.Game.ParticleSystems;
using FensaLia.Nodes;
using FensaLia.Graphics;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.ParticleSystems.Weather
{
    public class RainWeather : WeatherSystem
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
            // This delay gives about fifty emission batches per second.
            get { return 0.02f; }
        }

        private readonly float min_speed = 20f;
        private readonly float max_speed = 22f;

        private readonly float min_size = 1f;
        private readonly float max_size = 1f;
        


        public RainWeather(World world) : base(world)
        {
            Emitting = true;

            sprites = TextureManager.GetRainParticles();
        }

        protected override WeatherParticleData UpdateParticle(WeatherParticleData data, ClientTime time, out bool remove)
        {

            // Above height Speed, Z drops twice per frame, so the drop falls at 2×Speed per
            // second. Within the last Speed units it drops once per frame and the alpha fades. For
            // example, with speed 20 and a start Z of 50, the drop falls at 40/s until Z ≤ 20,
            // then at 20/s for about a second while alpha falls by about 1.
            if (data.Position.Z > 0f) {
                if (data.Alpha < 1f && data.Life == -1) {
                    data.Alpha += time.ElapsedSec * 2f;
                }

                data.Position.Z -= time.ElapsedSec * data.Speed;

                if (data.Position.Z <= data.Speed) {
                    data.Alpha -= time.ElapsedSec;
                    data.Life = data.Alpha;
                }
                else {
                    data.Position.Z -= time.ElapsedSec * data.Speed;
                }

            }
            // A drop is removed only when it is on the ground and its fade has started, meaning
            // Life is no longer −1.
            remove = data.Position.Z <= 0f && data.Life != -1;

            return data;
        }

        protected override void Emit()
        {

            // Caps the number of live drops, with a lower cap on mobile.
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
            // The spawn area is a square reaching half the tile width on each side of the focus.
            var range = World.TilesSize.X * .5f;

            var initialX = (float)dRandom.NextDouble(-range, range);
            var initialY = (float)dRandom.NextDouble(-range, range);

            var size = (float)dRandom.NextDouble(min_size, max_size);
            var speed = (float)dRandom.NextDouble(min_speed, max_speed);


            // Start height grows as initialY decreases. With TilesSize.Y 20, an initialY of −10
            // gives z 75 and an initialY of 10 gives z 25.
            var z = (World.TilesSize.Y - initialY) * 2.5f;

            var position = Focus + new Vector3(initialX, initialY, z);

            var data = Allocations.WeatherParticles.Take();


            data.FromPool = true;
            data.Initialized = true;
            data.Position = position;
            data.Size = new Vector2(size);
            data.Color = Color.White;
            data.Rotation = 0;
            data.Speed = speed;
            data.Life = -1;
            data.Sprite = dRandom.Next(sprites.Length);
            data.Alpha = 1;

            return data;
        }

        private static Color[] Colors = new Color[]
        {
            ColorUtils.GetColor("#94d3e6"),
            ColorUtils.GetColor("#8cb4cc"),
            ColorUtils.GetColor("#8cb4cc"),
            ColorUtils.GetColor("#8cb4cc"),
            ColorUtils.GetColor("#d6e4eb"),
            ColorUtils.GetColor("#d6e4eb"),
            ColorUtils.GetColor("#d6e4eb"),
            Color.White
        };
    }





}
