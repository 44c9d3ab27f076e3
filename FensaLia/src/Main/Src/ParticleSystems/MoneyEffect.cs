/*
 * Two effects that each emit one particle, which falls from a random height and fades out over one
 * second. Partway through its life, the particle calls its system's emit once, so a new particle
 * starts while the old one is still fading. MoneyEffect uses source index 2 and fades green;
 * SkullEffect uses index 1 and fades white.
 */
using System;
using Microsoft.Xna.Framework;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine.Actions;

namespace FensaLia.Main.Src.ParticleSystems {
    public class MoneyEffect : ParticleSystem {

        public override void emit() {
            base.emit();
            source = sourceForIndex(2);
            particles.Add(new MoneyParticle(this));
        }
    }

    public class MoneyParticle : Particle {

        bool spawned = false;

        public MoneyParticle(ParticleSystem system) {
            init(1f, system);
        }

        public override void setup(Random Rnd) {
            // Starts within half a unit either side horizontally, at a height of 0.6 to 1.0.
            position = new Vector2((float)(Rnd.NextDouble() - 0.5), 0.01f);
            height = (float)(Rnd.NextDouble() * 0.4 + 0.6);
            color = Color.Green;
            base.setup(Rnd);
        }

        public override bool update(float time) {
            var ret = base.update(time);

            // Falls about 0.67 units over its one-second life, so particles that start below 0.67
            // end under zero.
            height -= time / 1.5f;
            float fraction = totalTime / duration;
            this.color = Color.Green * (1 - fraction);

            // The spawned flag limits the re-emit to once per particle, at 40% of its life.
            if (fraction > 0.4f && !spawned) {
                spawned = true;
                system.emit();
            }

            return ret;
        }
    }

    public class SkullEffect : ParticleSystem {

        public override void emit() {
            base.emit();
            source = sourceForIndex(1);
            particles.Add(new SkullParticle(this));
        }
    }

    public class SkullParticle : Particle {

        bool spawned = false;

        public SkullParticle(ParticleSystem system) {
            init(1f, system);
        }

        public override void setup(Random Rnd) {
            position = new Vector2((float)(Rnd.NextDouble() - 0.5), 0.01f);
            height = (float)(Rnd.NextDouble() * 0.4 + 0.6);
            // This green is replaced by fading white on the first update.
            color = Color.Green;
            base.setup(Rnd);
        }

        public override bool update(float time) {
            var ret = base.update(time);

            height -= time / 1.5f;
            float fraction = totalTime / duration;
            this.color = Color.White * (1 - fraction);

            if (fraction > 0.4f && !spawned) {
                spawned = true;
                system.emit();
            }

            return ret;
        }
    }
}
