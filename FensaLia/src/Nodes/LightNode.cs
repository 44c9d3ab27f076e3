/*
 * Represents a point light that queues its colour, radius, intensity, falloffs and arc with the
 * renderer on each Draw. FromData builds one from LightData and picks a random starting grow
 * factor and direction. LateUpdate then moves GrowSize back and forth between MaxShrink and
 * MaxGrow, and Draw multiplies the queued intensity by it.
 */
using JalbeVia.Data;
using WelleMex;
using FensaLia.Darza.Game.Objects;
using FensaLia.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using static JalbeVia.Tools.dRandom;

namespace FensaLia.Nodes
{
    public class LightNode : Node
    {
        public float QuadraticFalloff { get; set; } = 1.0f;
        public float Angle { get; set; } = MathHelper.PiOver2;
        public float AngleArc { get; set; } = MathHelper.TwoPi;

        /// <summary>
        /// Both setters below set Size to twice the radius, so a Radius of 50 gives Size (100,100).
        /// Assigning Intensity before Radius briefly uses the old radius.
        /// </summary>
        private float _intensity;
        private float _radius;

        public float MaxIntensity = 1.0f;
        public float MinIntensity = 1.0f;

        public bool RandomStartSize = false;
        public float LightSize = 256.0f;
        public float MaxShrink = 1.0f;
        public float GrowSize = 1.0f;
        public float MaxGrow = 1.0f;
        public float GrowSpeed = 0.0f;
        public float ShrinkSpeed = 0.0f;
        public bool Animating = false;
        private bool _isGrowing;
        private bool _isShrinking;

        public float Intensity
        {
            set
            {
                _intensity = value;
                Size = new Vector2(_radius * 2f);
            }
            get => _intensity;
        }

        public float Radius
        {
            set
            {
                _radius = value;
                Size = new Vector2(_radius * 2f);
            }
            get => _radius;
        }

        public float LinearFalloff { get; set; }

        public LightNode() : base()
        {
        }

        /// <summary>
        /// The colour comes from data.Color written as six hex digits. GrowSize is randomised only
        /// when RandomStartSize is set, and otherwise keeps 1.
        /// </summary>
        public static LightNode FromData(LightData data)
        {
            LightNode node = new LightNode
            {
                Color = ColorUtils.GetColor(data.Color.ToString("X6"), 1f),
                Intensity = data.Intensity,
                Radius = data.Radius,
                LinearFalloff = data.LinearFallOff,
                QuadraticFalloff = data.QuadraticFallOff,
                MinIntensity = data.MinIntensity,
                MaxIntensity = data.MaxIntensity,
                LightSize = data.Size,
                RandomStartSize = data.RandomStartSize,
                MaxGrow = data.MaxGrow,
                MaxShrink = data.MaxShrink,
                GrowSpeed = data.GrowSpeed,
                ShrinkSpeed = data.ShrinkSpeed
            };

            if (node.RandomStartSize)
            {
                node.GrowSize = NextFloat(node.MaxShrink, node.MaxGrow);
            }
            // The starting direction is random and always one of growing or shrinking. Animation
            // runs only if at least one speed is positive.
            node._isGrowing = NextBool();
            node._isShrinking = !node._isGrowing;
            node.Animating = node.GrowSpeed > 0 || node.ShrinkSpeed > 0;
            return node;
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);

            if (!Animating) return;

            if (_isGrowing)
            {
                // Grows or shrinks at the matching speed and reverses at each limit. For example,
                // GrowSize 1, GrowSpeed 0.5 and 0.1 s elapsed give 1.05, capped at MaxGrow.
                GrowSize = Math.Min(MaxGrow, GrowSize + (time.ElapsedSec * GrowSpeed));
                if (GrowSize >= MaxGrow)
                {
                    _isGrowing = false;
                    _isShrinking = true;
                }
            }
            else if (_isShrinking)
            {
                GrowSize = Math.Max(MaxShrink, GrowSize - (time.ElapsedSec * ShrinkSpeed));
                if (GrowSize <= MaxShrink)
                {
                    _isGrowing = true;
                    _isShrinking = false;
                }
            }
        }

        public override void Draw(GameRenderer renderer, float alpha)
        {
            // Everything is scaled by a tenth of the world X scale. With ExactScale.X 1, Radius 50
            // (Size 100) and LightSize 256, the quad is 10 + 25.6 = 35.6 wide and offset by -17.8,
            // so it stays centred.
            float amt = ExactScale.X * 0.1f;
            Vector3 exactPos = ExactPosition;
            Vector2 origin = new Vector2(0.5f, 0.5f);
            Vector2 size = Size;

            // A projectile parent that renders only in sight suppresses its light while out of
            // sight.
            if (Parent is Projectile p)
            {
                if (p.OnlyRenderInSight && !p.InSight)
                    return;
            }

            Vector2 seethrough = new Vector2(LightSize * amt);
            // The falloff terms are divided by the light map quality before queuing.
            renderer.QueueLight(
                exactPos,
                ((size * origin * amt) * -1) - (seethrough * origin),
                (size * amt) + seethrough,
                Color, Intensity * amt * GrowSize, Radius * amt,
                Angle, AngleArc,
                LinearFalloff / Lights.LightMapQuality, QuadraticFalloff / Lights.LightMapQuality,
                MinIntensity, MaxIntensity
            );
        }
    }
}
