/*
 * Heal visuals. HealEffect emits fifteen particles that rise from random spots across an entity's
 * width. HealOtherEffect lays a line of particles from a start point to a target object looked up
 * in the grandparent Map. Each of those particles drifts sideways at 45 degrees to the line and
 * ends after a short random life. The line's particle count grows with distance and is capped at
 * 40.
 */
using System;
using System.Linq;
using FensaLia.Main.Engine;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine.Actions;
using FensaLia.Main.Src.GameObjects;
using Microsoft.Xna.Framework;

namespace FensaLia.Main.Src.ParticleSystems {
    public class HealEffect : ParticleSystem {
        float entityWidth = 1;

        public HealEffect(float entityWidth) {
            this.entityWidth = entityWidth;
        }

        public override void emit() {
            base.emit();
            for (int i = 0; i < 15; i++)
                particles.Add(new HealParticle(entityWidth, this));
        }
    }

    public class HealParticle : Particle {

        float startY;
        float heightRange;
        float entityWidth;

        public HealParticle(float entityWidth, ParticleSystem system) {
            this.entityWidth = entityWidth;
            init(1, system);
        }

        public override void setup(Random Rnd) {
            base.setup(Rnd);
            // Each particle gets a random start height of 0 to 0.5, a rise of 0 to 2 and a size of
            // 0.4 to 1.0. Its horizontal offset falls anywhere within the entity width, centered
            // on 0, and its lifetime is 0.8 to 1.1 s.
            startY = 0.5f * (float)Rnd.NextDouble();
            heightRange = (float)Rnd.NextDouble() * 2;
            size = 0.4f + ((float)Rnd.NextDouble() * 0.6f);
            position.X = (float)Rnd.NextDouble() * entityWidth - entityWidth / 2;
            duration = 0.8f + (float)Rnd.NextDouble() * 0.3f;
        }

        public override bool update(float time) {
            base.update(time);

            // Height moves from startY to startY + heightRange following the eased progress, so it
            // ends at the full rise when totalTime reaches duration.
            float progress = GAction.processStep(totalTime / duration, StepType.easeOutSin);
            height = startY + heightRange * progress;

            return totalTime >= duration;
        }
    }

    public class HealOtherEffect : ParticleSystem {

        private const int Max_Particle_Count = 40;

        int targetId;
        Vector2 from;
        public Vector2 vect;

        public HealOtherEffect(Vector2 from, int targetId) {
            this.from = from;
            this.targetId = targetId;
        }

        public override void emit() {
            base.emit();

            // If the target id is not in the Map's objects, nothing is emitted.
            var target = getObj(targetId);

            if (target != null) {
                // from is multiplied by 40 to get the system position, and vect is the offset to
                // the target divided by 40, the scale that particle positions use.
                this.position = from * 40;

                vect = (target.position - this.position) / 40;
                // One particle per 10 units of distance, capped by Max_Particle_Count: 200 units
                // gives 20 particles and 600 gives 40.
                int particleCount = (int)(Vector2.Distance(this.position, target.position) / 10);

                for (int i = 0, count = Math.Min(Max_Particle_Count, particleCount); i < count; i++)
                    particles.Add(new HealOtherParticle((float)i / (float)count, this));
            }
        }

        private GameObject getObj(int id) {
            GameObject obj;
            (parent.parent as CustomNodes.Map).objects.TryGetValue(id, out obj);
            return obj;
        }

        class HealOtherParticle : Particle {

            const float Disapate_Duration = 0.2f;
            const float Disapate_Range = 0.2f;

            float index;
            Vector2 tangMove;
            bool first = true;
            float addedAngle;

            public HealOtherParticle(float index, ParticleSystem system) {
                this.index = index;
                this.height = 0.8f;
                init(Disapate_Duration, system);
            }

            public override void setup(Random Rnd) {
                // Next(2) is 0 or 1, which maps to -1 or 1, so each particle turns either +45 or
                // -45 degrees from the line.
                addedAngle = new Angle((Rnd.Next(2) * 2 - 1) * Angle.PI / 4, false).radians;
                // Adds up to 0.2 s to the 0.2 s base life before base.setup runs.
                duration += ((float)Rnd.NextDouble() * Disapate_Range);
                size = 1 + (float)Rnd.NextDouble();
                base.setup(Rnd);
            }

            public override bool update(float time) {
                base.update(time);

                // On the first update the particle is placed at fraction index along the system's
                // vect. It then drifts along the line's direction turned by addedAngle, at a
                // random speed of 0.5 to 1 (doubled below).
                if (first) {
                    first = false;
                    var vect = (system as HealOtherEffect).vect;
                    Angle angle = new Angle(vect);
                    angle.radians += addedAngle;
                    this.tangMove = angle.position * (0.5f + 0.5f * (float)MainGame.Rnd.NextDouble());
                    this.position = vect * index;
                }

                this.position += tangMove * time * 2;

                return totalTime >= duration;
            }

        }
    }
}
