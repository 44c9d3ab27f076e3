/*
 * Animates one coin tossed from a start point to a target in a high arc over about three seconds.
 * The system clock _total drives the coin's position: UpdateParticle places it at the fraction
 * _total / 3 of the from-to vector and lifts it on a parabola that peaks at 6 units. Per particle,
 * Duration drives a fade-in over the first half second and a fade-out after 2.5 seconds, while Tag
 * cycles through four frames every 0.1 seconds. The coin is removed once its Duration reaches 3
 * seconds.
 */
using JalbeVia.Tools;
using FensaLia.Darza.Game.ParticleSystems.Effects.Data;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using JalbeVia.Structures;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.ParticleSystems.Effects
{
    public class TossCoinEffect : ParticleSystem<LootBoostParticleData>
    {
        private readonly GameTexture _texture;
        private readonly Vector2 _size;

        private float _time;
        private int _prevTime;
        private static readonly Vector3 _leadParticleScale = new Vector3(3f, 3f, 3f);
        private readonly Vector3 _targetVector;
        /// <summary>
        /// Frame table indexed by Tag, which cycles through 0..3.
        /// </summary>
        private Rectangle[] coords = new Rectangle[4];
        private float _total;
        
        private const float Bomb_Fly_Time = 2.5f;
        private const float Bomb_Fly_Height = 6f; //На какую дистанцию бомба долетит
        private const float Lead_Particle_Scale = 3f;

        public TossCoinEffect(Vector3 from, Vector3 to)
        {
            _targetVector = to - from;
            var sprite = TextureManager.GetParticle(Particle.CoinToss);
            _texture = sprite.Texture;
            coords[0] = sprite.Coords;
            coords[1] = TextureManager.GetParticle(Particle.Shadow).Coords;
            coords[2] = TextureManager.GetParticle(Particle.LargeShadow1).Coords;
            coords[3] = TextureManager.GetParticle(Particle.LargeShadow2).Coords;
            _size = new Vector2(Default_Particle_Size, Default_Particle_Size);

            const int amount = 1; 
            Emit(amount);
        }

        private void Emit(int amount)
        {
            for (var i = 0; i < amount; i++)
            {
                var data = Allocations.LootBoostParticles.Take();
                data.FromPool = true;
                data.Alpha = 0;
                // This random start offset is replaced by the first UpdateParticle, which assigns
                // the whole Position.
                data.Position = new Vector3((float) dRandom.NextDouble() - 0.5f, (float) dRandom.NextDouble() - 0.5f, 0);
                data.Scale = _leadParticleScale;
                data.Color = Color.White;
                data.Tag = 0;

                _particles.Add(data);
            }
        }
        
        protected override void DrawParticleGameObject(GameRenderer renderer, float alpha, 
            Vector3 position, Vector3 scale, float sin, float cos, LootBoostParticleData data)
        {
            var size = _size * new Vector2(data.Scale.X * scale.X, data.Scale.Y * scale.Y);
            
            renderer.DrawGameObject(_texture, coords[data.Tag], position + Node.RotateXYOrigin(data.Position * scale, sin, cos), 
                size * -0.5f, size, 0f, 1f, data.Color * alpha * data.Alpha, Color.Black * alpha, false, 0f, -1, -1, 
                SampleState, 0f, null, true, false, true);
        }

        public override void Update(ClientTime time)
        {
            base.Update(time);
            // Advanced after base.Update, so each UpdateParticle sees the clock as it stood after
            // the previous frame.
            _total += time.ElapsedSec;
        }

        /// <summary>
        /// Parabola over step in [0, 1]: 0 at both ends and 6 at 0.5. For example, step 0.25 gives
        /// s = -0.5 and 6 * 0.75 = 4.5.
        /// </summary>
        private float GetZ(float step)
        {
            var s = 2f * step - 1f;
            return Bomb_Fly_Height * (1f - s * s);
        }
        

        protected override void SortParticles()
        {
        }

        protected override LootBoostParticleData UpdateParticle(LootBoostParticleData data, ClientTime time, out bool remove)
        {
            data.Duration += time.ElapsedSec;

            data.Fps -= time.ElapsedSec;
            if (data.Fps <= 0)
            {
                // Wraps so that Tag always indexes coords within bounds.
                data.Tag = (data.Tag + 1) % 4;
                data.Fps = 0.10f;
            }

            // Fade-in over 0.5 s; between 0.5 and 2.5 s, Alpha stays where the fade-in left it.
            if (data.Duration < 0.5f)
                data.Alpha = NodeAction.ModifyStep(data.Duration / 0.5f, StepModifier.EaseInQuad);
            else if (data.Duration > Bomb_Fly_Time)
                data.Alpha = NodeAction.ModifyStep(1f - (data.Duration - Bomb_Fly_Time) / 0.5f, StepModifier.EaseOutQuad);
            
            // Linear travel: at _total 1.5 the coin is halfway along the vector and at the top of
            // the arc.
            data.Position = _targetVector * (_total / 3f);
            data.Position.Z = GetZ(_total / 3f);
            // Removal at 3 s matches step 1, where the arc returns to zero height and the coin
            // reaches the target.
            remove = data.Duration >= Bomb_Fly_Time + 0.5f;
            return data;
        }
    }
}
