/*
 * Plays a looping bubble sprite animation as one particle that follows an owner object, fading in,
 * holding and fading out over a fixed 2.8 second life. LateUpdate advances three timers kept on
 * the system: a frame countdown that cycles through the frame rectangles, the total lifetime, and
 * _animationStep. The particle's state machine reads _animationStep for its alpha curve and resets
 * it on each state change. These timings apply to the single particle emitted by the constructor.
 */
using JalbeVia.Structures;
using JalbeVia.Tools;
using FensaLia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;

namespace FensaLia.Darza.Game.ParticleSystems.Effects
{
    public class BubblesEffect : ParticleSystem<ParticleData>
    {
        #region Constants

        /// <summary>
        /// FPS is used as seconds per frame. The frame index advances every 0.28 s, so a 2.8 s life
        /// shows ten frame steps.
        /// </summary>
        private const float FPS = 0.28f,
                            TotalLifetime = 2.8f;

        #endregion


        private Vector2 _size;

        private GameTexture _texture;

        /// <summary>
        /// One rectangle for each Particle value from BubbleFrame1 through BubbleFrame14 inclusive.
        /// </summary>
        private Rectangle[] _coords;

        private GameObject _owner;

        private byte _index;

        /// <summary>
        /// Starting at a full interval makes the first frame show for 0.28 s before the first
        /// advance.
        /// </summary>
        private float _time = FPS;
        private float _lifetime;
        private float _animationStep;

        protected override bool InWorldSpace => true;

        public BubblesEffect(GameObject owner)
        {
            _owner = owner;
            _size = new Vector2(Default_Particle_Size, Default_Particle_Size) * 5;

            _coords = new Rectangle[Particle.BubbleFrame14 - Particle.BubbleFrame1 + 1];

            for (int i = 0; i < _coords.Length; i++)
            {
                Sprite sprite = TextureManager.GetParticle((Particle)((int)Particle.BubbleFrame1 + i));

                // Only the texture of the last frame is kept, so every frame rectangle is drawn
                // from that texture.
                _texture = sprite.Texture;
                _coords[i] = sprite.Coords;
            }

            Emit();
        }

        private void Emit()
        {
            ParticleData data = Allocations.BasicParticles.Take();

            data.Initialized = true;
            data.FromPool = true;

            data.Position = new Vector3(0, 0, 1);
            data.Scale = new Vector3(1, 1, 1);

            data.State = "FadeIn";

            data.Alpha = 1;
            data.Color = Color.White;

            _particles.Add(data);
        }

        protected override void DrawParticleGameObject(GameRenderer renderer, float alpha, Vector3 position, Vector3 scale, float sin, float cos, ParticleData data)
        {
            GameTexture texture = _texture;
            Rectangle coords = _coords[_index];

            Vector2 size = _size * new Vector2(data.Scale.X * scale.X, data.Scale.Y * scale.Y);

            renderer.DrawGameObject(texture, coords, position + Node.RotateXYOrigin(data.Position * scale, sin, cos), size * -0.5f, size, 0, 1, data.Color * (alpha * data.Alpha), Color.Black * alpha * data.Alpha);
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);

            if (_owner != null)
            {
                // The system is re-anchored on the owner each frame; with a null owner it stays
                // where it was placed.
                Position = _owner.Position;
            }

            _animationStep += time.ElapsedSec;
            _time -= time.ElapsedSec;
            _lifetime += time.ElapsedSec;

            // Removal happens at 2.8 s whatever the particle state, which leaves the FadeOut phase
            // that starts at 1.8 s one second to run.
            if (_lifetime >= 2.8f)
            {
                RemoveFromParent();
                return;
            }

            if (_time <= 0)
            {
                // The modulo wraps back to the first frame after the last one.
                _index = (byte)((_index + 1) % _coords.Length);
                _time = FPS;
            }
        }

        protected override ParticleData UpdateParticle(ParticleData data, ClientTime time, out bool remove)
        {
            // The bubble rises 1 unit per second in every state.
            data.Position.Z += time.ElapsedSec;

            remove = false;

            switch (data.State)
            {
                case "FadeIn":
                    data.Alpha = NodeAction.ModifyStep(_animationStep, StepModifier.Type1);

                    // Total lifetime drives the phases: fade in until 1 s, hold until 1.8 s, then
                    // fade out. Resetting _animationStep makes each curve start from zero.
                    if (_lifetime >= 1)
                    {
                        data.State = "Rise";
                        _animationStep = 0;
                    }
                    
                    break;

                case "Rise":
                    if (_lifetime >= 1.8f)
                    {
                        data.State = "FadeOut";
                        _animationStep = 0;
                    }
                    break;

                case "FadeOut":
                    data.Alpha = NodeAction.ModifyStep(1 - _animationStep, StepModifier.Type2);

                    if (data.Alpha <= 0)
                        remove = true;

                    break;
            }

            return data;
        }

        protected override void SortParticles()
        {
            
        }
    }
}
