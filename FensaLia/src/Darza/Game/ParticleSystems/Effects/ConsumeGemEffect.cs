/*
 * Bursts 50 colored squares outward from a point that follows an owner object, then slows, shrinks
 * and lifts them until they are gone. Colors come from a fixed table keyed by the type passed to
 * the constructor. Each particle runs two phases in UpdateParticle, using Rotation as its phase
 * timer and Fps as its shrink rate, and is removed once its scale reaches zero.
 */
using JalbeVia.Data;
using JalbeVia.Tools;
using FensaLia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace FensaLia.Darza.Game.ParticleSystems.Effects
{
    public class ConsumeGemEffect : ParticleSystem<ParticleData>
    {
        private Vector2 _size;

        private GameTexture _texture;
        private Rectangle _coords;

        private Color[] _colors;
        /// <summary>
        /// Two-color palettes keyed by type; the ids 1288 to 1295 reuse the same palettes as 544 to
        /// 551.
        /// </summary>
        private readonly Dictionary<short, Color[]> AllColors = new Dictionary<short, Color[]>
        {
            {544, new Color[] {ColorUtils.GetColor("#9e2c56"), ColorUtils.GetColor("#d83e60") } },
            {545, new Color[] {ColorUtils.GetColor("#60a4c9"), ColorUtils.GetColor("#7ecfea") } },
            {546, new Color[] {ColorUtils.GetColor("#b2986a"), ColorUtils.GetColor("#ccbf9b") } },
            {550, new Color[] {ColorUtils.GetColor("#e4d7ff"), ColorUtils.GetColor("#9e86f4") } },
            {548, new Color[] {ColorUtils.GetColor("#22ad6e"), ColorUtils.GetColor("#50e575") } },
            {547, new Color[] {ColorUtils.GetColor("#edac44"), ColorUtils.GetColor("#f5da73") } },
            {551, new Color[] {ColorUtils.GetColor("#d36ebd"), ColorUtils.GetColor("#f995d5") } },
            {549, new Color[] {ColorUtils.GetColor("#8e99cc"), ColorUtils.GetColor("#adc1db") } },

            {1288, new Color[] {ColorUtils.GetColor("#9e2c56"), ColorUtils.GetColor("#d83e60") } },
            {1289, new Color[] {ColorUtils.GetColor("#60a4c9"), ColorUtils.GetColor("#7ecfea") } },
            {1290, new Color[] {ColorUtils.GetColor("#b2986a"), ColorUtils.GetColor("#ccbf9b") } },
            {1291, new Color[] {ColorUtils.GetColor("#e4d7ff"), ColorUtils.GetColor("#9e86f4") } },
            {1292, new Color[] {ColorUtils.GetColor("#22ad6e"), ColorUtils.GetColor("#50e575") } },
            {1293, new Color[] {ColorUtils.GetColor("#edac44"), ColorUtils.GetColor("#f5da73") } },
            {1294, new Color[] {ColorUtils.GetColor("#d36ebd"), ColorUtils.GetColor("#f995d5") } },
            {1295, new Color[] {ColorUtils.GetColor("#8e99cc"), ColorUtils.GetColor("#adc1db") } }
        };
        private GameObject _owner;

        protected override bool InWorldSpace => false;

        public ConsumeGemEffect(GameObject owner, short type)
        {
            _owner = owner;

            // The Dictionary indexer throws KeyNotFoundException for any type not listed in the
            // table.
            _colors = AllColors[type];

            Sprite sprite = TextureManager.GetParticle(Particle.Square);

            _texture = sprite.Texture;
            _coords = sprite.Coords;
            _size = new Vector2(0.3f, 0.3f);

            // All particles are created here and no later emission happens.
            for (int j = 0; j < 50; j++)
            {
                Emit();
            }
        }

        private Color[] GetColors(short type)
        {
            Sprite sprite = TextureManager.GetSprite(GameData.Shared.Items[type].Id);

            Color[] colors = null;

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

        private void Emit()
        {
            // The direction is uniform around the circle, and the base speed is 2 to 4 units per
            // second.
            float angle = (float)Math.PI * 2 * dRandom.NextFloat();
            float length = dRandom.NextFloat(2, 4);

            ParticleData data = Allocations.BasicParticles.Take();

            data.FromPool = true;

            // One of the palette's two colors is picked at random and brightened by a factor of
            // 1.3.
            data.Color = ColorUtils.BrightenColor(_colors[dRandom.Next(_colors.Length)], 1.3f);
            data.Position = Vector3.Zero;
            data.Scale = new Vector3(0.5f, 0.5f, 0.5f);
            data.Vector = new Vector3((float)Math.Cos(angle) * length, (float)Math.Sin(angle) * length, 0);
            data.Alpha = 1f;
            // Shrink rate: scale 0.5 falls by Fps per second, so a particle lasts 0.5/Fps, or 0.5
            // to 2.5 s, once phase "2" starts.
            data.Fps = dRandom.NextFloat(0.2f, 1f);
            data.State = "1";

            _particles.Add(data);
        }

        protected override ParticleData UpdateParticle(ParticleData data, ClientTime time, out bool remove)
        {
            // This move always applies. In phase "1" the case below moves the particle again, so
            // the burst travels at twice the base speed, 4 to 8 units per second.
            data.Position += data.Vector * time.ElapsedSec;

            // Rotation is the phase timer: after 0.2 s it jumps to 1 and phase "2" begins in this
            // same update.
            if (data.State == "1" && data.Rotation >= 0.2f)
            {
                data.Rotation = 1;
                data.State = "2";
            }

            switch (data.State)
            {
                case "1":
                    data.Rotation += time.ElapsedSec;
                    data.Position += data.Vector * time.ElapsedSec;
                    break;

                case "2":
                    data.Rotation += time.ElapsedSec * 5;

                    // Extra drift scaled by 0.1/Rotation fades as Rotation grows by 5 per second,
                    // while the move above continues at base speed.
                    data.Position += data.Vector * time.ElapsedSec * (0.1f / data.Rotation);

                    data.Scale -= Vector3.One * time.ElapsedSec * data.Fps;
                    // Lift grows with Rotation: at Rotation 1 the particle climbs 5 units per
                    // second, and at Rotation 3, 0.4 s later, it climbs 15.
                    data.Position.Z += time.ElapsedSec * data.Rotation * 5;
                    break;
            }

            remove = data.Scale.X <= 0;

            return data;
        }

        protected override void DrawParticleGameObject(GameRenderer renderer, float alpha, Vector3 position, Vector3 scale, float sin, float cos, ParticleData data)
        {
            // Base size 0.3 times the starting scale 0.5 gives a 0.15-unit square.
            Vector2 size = _size * new Vector2(data.Scale.X * scale.X, data.Scale.Y * scale.Y);

            renderer.DrawGameObject(_texture, _coords, position + Node.RotateXYOrigin(data.Position * scale, sin, cos), size * -0.5f, size, 0, 1,
                data.Color * (alpha * data.Alpha), Color.Black * alpha * data.Alpha, false, 0, -1, -1, SampleState);
        }

        protected override void SortParticles()
        {
            
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);

            // Follows the owner's position each frame, after the base update.
            Position = _owner.Position;
        }
    }
}
