/*
 * Shows a single rising Z sprite that fades in, holds and fades out, then removes the whole effect
 * after 2.8 seconds. The animation frame is one index shared by the system, stepped in LateUpdate
 * every 0.28 seconds, and is not stored per particle. LateUpdate also advances the lifetime and
 * the animation clock that UpdateParticle reads to drive the FadeIn, Rise and FadeOut states. Each
 * state change resets that clock, so the next fade eases from zero.
 */
using FensaLia.Darza.Game.ParticleSystems.Effects.Data;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using JalbeVia.Structures;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.ParticleSystems.Effects
{
    public class SleepyZEffect : ParticleSystem<ParticleData>
    {
        private const float FPS = 0.28f;
        private const float TotalLifetime = 2.8f;

        /// <summary>
        /// Starts at one full frame interval, so the first frame change comes 0.28 s after
        /// creation.
        /// </summary>
        private float _time = FPS;
        
        private readonly Vector2 _size;
        private readonly GameTexture _texture;
        private Rectangle[] _coords;
        
        /// <summary>
        /// Shared frame index into _coords; a byte is enough for the 14 frames.
        /// </summary>
        private byte _index;
        private float _lifetime;
        private float _animationStep;
        
        protected override bool InWorldSpace => true;
        
        public SleepyZEffect()
        {
            _size = new Vector2(Default_Particle_Size, Default_Particle_Size) * 5;
            _coords = new Rectangle[14];

            for (int index = 0; index < _coords.Length; index++)
            {
                // The 14 frames are consecutive Particle values starting at Zs. _texture ends up
                // holding the last sprite's texture, and every frame's coords are drawn against
                // that single texture.
                var sprite = TextureManager.GetParticle((Particle) (Particle.Zs + index));
                _texture = sprite.Texture;
                _coords[index] = sprite.Coords;
            }

            Emit();
        }

        private void Emit()
        {
            var data = Allocations.BasicParticles.Take();
            data.Initialized = true;
            data.FromPool = true;
            // Starts one unit up in Z; UpdateParticle raises it by 1 unit per second.
            data.Position = new Vector3(0f, 0f, 1f);
            data.Scale = new Vector3(1f);
            data.State = "FadeIn";
            data.Alpha = 1f;
            data.Color = Color.White;
            _particles.Add(data);
        }
        
         protected override void DrawParticleGameObject(GameRenderer renderer, float alpha,
            Vector3 position, Vector3 scale, float sin, float cos, ParticleData data)
        {
            var tex = _texture;
            var coords = _coords[_index];
            var size = _size * new Vector2(data.Scale.X * scale.X, data.Scale.Y * scale.Y);
            
            renderer.DrawGameObject(tex, coords, position + Node.RotateXYOrigin(data.Position * scale, sin, cos), 
                size * -0.5f, size, 0f, 1f, data.Color * (alpha * data.Alpha), Color.Black * alpha * data.Alpha, 
                false, 0f, -1, -1, SampleStates.Point, 0f, null, false, false, true);
        }
        
        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
            _animationStep += time.ElapsedSec;
            _time -= time.ElapsedSec;
            _lifetime += time.ElapsedSec;

            // The lifetime check runs before the frame step, so the call that removes the effect
            // does not advance the index.
            if (_lifetime >= TotalLifetime)
            {
                RemoveFromParent();
                return;
            }

            if (_time <= 0)
            {
                // Wraps after frame 13. In a 2.8 s lifetime only about 10 steps happen, so the
                // wrap is not reached.
                _index = (byte) ((_index + 1) % _coords.Length);
                _time = FPS;
            }
        }

        protected override ParticleData UpdateParticle(ParticleData data, ClientTime time, out bool remove)
        {
            data.Position.Z += time.ElapsedSec;
            remove = false;

            // Transitions key off the shared _lifetime: FadeIn until 1 s, Rise until 1.8 s, then
            // FadeOut.
            switch (data.State)
            {
                case "FadeIn":
                    // Here _animationStep is the seconds since creation, so this ease runs over
                    // the first second.
                    data.Alpha = NodeAction.ModifyStep(_animationStep, StepModifier.EaseInQuad);
                    if (_lifetime >= 1d)
                    {
                        data.State = "Rise";
                        _animationStep = 0;
                    }
                    break;
                // Rise leaves Alpha at the last value FadeIn set.
                case "Rise":
                    if (_lifetime >= 1.8f)
                    {
                        data.State = "FadeOut";
                        _animationStep = 0;
                    }
                    break;
                case "FadeOut":
                    // The argument reaches zero about one second after FadeOut begins at 1.8 s,
                    // which lines up with the 2.8 s removal in LateUpdate.
                    data.Alpha = NodeAction.ModifyStep(1f - _animationStep, StepModifier.EaseOutQuad);
                    if (data.Alpha <= 0)
                        remove = true;
                    break;
            }

            return data;
        }

        /// <summary>
        /// Does no sorting; only one particle is ever emitted.
        /// </summary>
        protected override void SortParticles()
        {
        }
    }
}
