/*
 * Produces a small burst of coloured streaks. Each emit adds five HitParticles in the system's
 * colour, and each one flies out from the centre in a random direction to a random length over a
 * slightly randomised short life.
 */
using System;
using FensaLia.Main.Engine.Nodes;
using Microsoft.Xna.Framework;
using FensaLia.Main.Engine;
using FensaLia.Main.Engine.Actions;
using FensaLia.Data;
using Particle = FensaLia.Main.Engine.Nodes.Particle;

namespace FensaLia.Main.Src.ParticleSystems {
    public class HitEffect : ParticleSystem {

        public override void emit() {
            base.emit();
            for (int i = 0; i < 5; i++)
                particles.Add(new HitParticle(color, this));
        }

    }

    public class HitParticle : Particle {

        float length;
        Angle angle;

        public HitParticle(Color color, ParticleSystem system) {
            this.color = color;
            init(0.25f, system);
        }

        public override void setup(Random Rnd) {
            base.setup(Rnd);
            // Streaks travel 0.25 to 0.55 out in a random direction.
            length = 0.25f + NextFloat(Rnd) * 0.3f;
            angle = new Angle(NextFloat(Rnd) * Angle.PI * 2, false);
            // Life is trimmed to 0.15 to 0.25 seconds so the streaks do not end together.
            duration -= ((float)Rnd.NextDouble() * 0.1f);
        }

        public override bool update(float time) {
            base.update(time);

            // The fraction runs from 0 to 1 over the particle's life, so the streak moves outward
            // linearly. For example, a length of 0.4 at half its life puts it 0.2 along its angle.
            // A result above 1 reports the particle as finished.
            float fraction = totalTime / duration;
            position = angle.position * (length * fraction);

            return fraction > 1;
        }
    }
}
