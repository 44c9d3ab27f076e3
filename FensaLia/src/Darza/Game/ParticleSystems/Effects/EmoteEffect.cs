/*
 * Shows an item's animated sprite as one particle that fades in, holds, fades out and rises
 * steadily throughout. The constructor builds an Animation from the item's first texture in its
 * Attack state. LateUpdate advances that animation, and each FrameIncremented callback swaps the
 * texture and source rectangle the draw method uses. UpdateParticle advances the system-level
 * _time and uses it both for the alpha curves and for the state changes.
 */
using JalbeVia.Data;
using JalbeVia.Data.Items;
using FensaLia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;
using System;

namespace FensaLia.Darza.Game.ParticleSystems.Effects
{
    public class EmoteEffect : ParticleSystem<ParticleData>
    {
        private GameTexture _texture;
        private Rectangle _coords;

        private readonly Vector2 _size;

        private readonly Animation _animation;

        private float _time;

        public EmoteEffect(short type)
        {
            // An unknown type or an item without textures throws; the type appears in hex in the
            // message.
            if (!GameData.Shared.Items.ContainsKey(type))
            {
                throw new Exception($"Type not found in items: {type:X}");
            }

            ItemData data = GameData.Shared.Items[type];

            if (data.Textures.Length <= 0)
            {
                throw new Exception("No textures were found for item");
            }

            _animation = new Animation(data.File, data.Textures[0], data);
            _animation.SetState(AnimationState.Attack);
            // The handler is attached before any Update call, so every frame change reaches
            // _texture and _coords.
            _animation.FrameIncremented += OnFrameIncremented;

            _size = new Vector2(Default_Particle_Size, Default_Particle_Size);

            Emit();
        }

        protected override void DrawParticleGameObject(GameRenderer renderer, float alpha, Vector3 position, Vector3 scale, float sin, float cos, ParticleData data)
        {
            Vector2 size = _size * new Vector2(data.Scale.X * scale.X, data.Scale.Y * scale.Y);

            renderer.DrawGameObject(_texture, _coords, position + Node.RotateXYOrigin(data.Position * scale, sin, cos), size * -0.5f, size, 0, 1, data.Color * (alpha * data.Alpha), Color.Black * alpha * data.Alpha, false, 0, -1, -1, SampleState);
        }

        private void Emit()
        {
            ParticleData data = Allocations.BasicParticles.Take();

            data.Initialized = true;
            data.FromPool = true;

            data.Position = Vector3.Zero;
            data.Scale = Vector3.One;

            data.State = "FadeIn";

            // Starts invisible; FadeIn computes alpha from _time.
            data.Alpha = 0;

            _particles.Add(data);
        }

        private void OnFrameIncremented(int id, Sprite sprite)
        {
            GameTexture texture = sprite.Texture;
            Rectangle coords = sprite.Coords;

            _texture = texture;
            _coords = coords;
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);

            _animation?.Update(time.ElapsedSec);
        }

        protected override ParticleData UpdateParticle(ParticleData data, ClientTime time, out bool remove)
        {
            // _time advances here, once per particle per frame, so with the single particle it
            // tracks elapsed seconds.
            _time += time.ElapsedSec;

            remove = false;

            switch (data.State)
            {
                case "FadeIn":
                    data.Alpha = NodeAction.ModifyStep(_time, JalbeVia.Structures.StepModifier.Type1);

                    // Timeline: fade in during the first second, hold until 2 s, then reset _time
                    // so that 1 - _time in FadeOut starts at 1.
                    if (_time >= 1)
                    {
                        data.State = "Rise";
                    }

                    break;

                case "Rise":
                    if (_time >= 2)
                    {
                        _time = 0;
                        data.State = "FadeOut";
                    }
                    break;

                case "FadeOut":
                    data.Alpha = NodeAction.ModifyStep(1 - _time, JalbeVia.Structures.StepModifier.Type1);

                    // The particle is removed once alpha reaches zero or below.
                    if (data.Alpha <= 0)
                        remove = true;

                    break;
            }

            // Rises 3 units per second in every state, including during the fade out.
            data.Position.Z += time.ElapsedSec * 3;

            return data;
        }

        protected override void SortParticles()
        {
        }
    }
}
