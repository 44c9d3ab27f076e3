/*
 * Runs a falling-snow skin effect as a self-sustaining chain: each emit adds one flake, and each
 * flake calls emit once partway through its life, so one outside emit keeps snow falling. The
 * particles use their parent's coordinates. Each flake starts at a random spot within 0.6 of the
 * origin and fades from white to clear as it falls.
 */
using System;
using FensaLia.Main.Engine.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FensaLia.Main.Engine;
using FensaLia.Main.Src.GameObjects;

namespace FensaLia.Main.Src.ParticleSystems.SkinEffects {
    public class SnowEffect : ParticleSystem {

        public SnowEffect() : base() {
            useParentsCoordinates = true;
        }

        public override void emit() {
            base.emit();
            particles.Add(new SnowParticle(this));
        }

        public class SnowParticle : Particle {

            bool spawned = false;

            public SnowParticle(ParticleSystem system) {
                init(this.duration, system);
            }

            public override void setup(Random Rnd) {
                position = new Angle((float)Rnd.NextDouble() * Angle.PI * 2, false).position * (float)Rnd.NextDouble() * 0.6f;
                // Flakes start 2.3 to 2.5 up and fall 1/1.2 per second over 1.2 to 1.7 seconds.
                height = 2.3f + (float)(Rnd.NextDouble() * 0.2);
                color = Color.White;
                size = (float)Rnd.NextDouble() * 0.2f + 0.65f;
                // Duration is randomized here and replaces the default passed to init; update
                // divides totalTime by this value, so at half life a flake is half-transparent
                // white.
                duration = (float)Rnd.NextDouble() * 0.5f + 1.2f;
                base.setup(Rnd);
            }

            public override bool update(float time) {
                var ret = base.update(time);

                height -= time / 1.2f;
                float fraction = totalTime / duration;
                this.color = Color.White * (1 - fraction);

                // Each flake starts the next at 20 percent of its life, giving a steady
                // overlapping fall.
                if(fraction > 0.2f && !spawned) {
                    spawned = true;
                    system.emit();
                }

                return ret;
            }

        }
    }
}
