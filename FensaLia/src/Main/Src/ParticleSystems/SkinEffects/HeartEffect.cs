/*
 * Skin effect that raises red hearts; each heart re-emits its system once at 30% of its life, so
 * hearts keep appearing.
 */
using System;
using FensaLia.Main.Engine.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FensaLia.Main.Engine;
using FensaLia.Main.Src.GameObjects;

namespace FensaLia.Main.Src.ParticleSystems.SkinEffects {
    public class HeartEffect : ParticleSystem {

        public HeartEffect() : base() {
            useParentsCoordinates = true;
        }

        public override void emit() {
            base.emit();
            source = sourceForIndex(3);
            particles.Add(new HeartParticle(this));
        }

        public class HeartParticle : Particle {

            bool spawned = false;

            public HeartParticle(ParticleSystem system) {
                this.size = 1.5f;
                // init receives the particle's own current duration, so its lifetime is whatever
                // the base Particle starts with.
                init(this.duration, system);
            }

            public override void setup(Random Rnd) {
                // A random angle times a random fraction of 0.6 places the heart inside a disc of
                // radius 0.6, denser toward the center.
                position = new Angle((float)Rnd.NextDouble() * Angle.PI * 2, false).position * (float)Rnd.NextDouble() * 0.6f;
                height = (float)(Rnd.NextDouble() * 0.4);
                color = Color.Green;
                base.setup(Rnd);
            }

            public override bool update(float time) {
                var ret = base.update(time);

                height += time / 1.5f;
                float fraction = totalTime / duration;
                // Color ramps from transparent to full red with age, the reverse of the falling
                // effects' fade.
                this.color = Color.Red * fraction;

                if(fraction > 0.3f && !spawned) {
                    spawned = true;
                    system.emit();
                }

                return ret;
            }

        }
    }
}
