/*
 * Emits fifteen particles on a circle of radius 4 that rise with growing acceleration. Each one
 * adds a single replacement when it first passes height 0.02 and finishes once above 0.5, so the
 * ring keeps renewing itself.
 */
using System;
using FensaLia.Main.Engine.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Main.Src.ParticleSystems.ObjectEffects {
    public class BannerEffect : ParticleSystem {
        private const int Particle_Amount = 15;

        public override void emit() {
            base.emit();

            for (int i = 0; i < Particle_Amount; i++)
                particles.Add(new BannerParticle(this));

        }

        class BannerParticle : Particle {
            private const float radius = 4;
            private float velocity = 0,
                           acceleration = 0.00025f;
            bool spawned;

            public BannerParticle(ParticleSystem system) {
                this.color = new Color(0,255,0);
                init(0, system);
            }

            public override void setup(Random Rnd) {
                position = new Engine.Angle((float)Rnd.NextDouble() * Engine.Angle.PI * 2, false).position * radius;
                base.setup(Rnd);
            }

            public override bool update(float time) {
                base.update(time);

                // Motion is per update, not scaled by time: velocity gains acceleration on each
                // call and acceleration grows 0.25% on each call, so the rise speed depends on
                // frame rate.
                velocity += acceleration;
                acceleration *= 1.0025f;

                height += velocity;

                if(height > 0.02 && !spawned) {
                    spawned = true;
                    system.particles.Add(new BannerParticle(system));
                }

                return height > 0.5;
            }

        }
    }
}
