/*
 * Draws a tether of twelve red particles between two map objects that are looked up by id on every
 * step. Until the first particle starts dispersing, stepActions moves the system onto the source
 * object and stores the scaled offset to the target in vect, and each particle sits at its own
 * fraction of vect. When time runs out or finish is set, each particle drifts off sideways and
 * ends shortly after.
 */
using System;
using System.Linq;
using FensaLia.Main.Engine.Nodes;
using Microsoft.Xna.Framework;
using FensaLia.Main.Engine;
using FensaLia.Main.Engine.Actions;
using FensaLia.Main.Src.GameObjects;
using FensaLia.Data;
using Particle = FensaLia.Main.Engine.Nodes.Particle;

namespace FensaLia.Main.Src.ParticleSystems {
    public class TetherEffect : ParticleSystem {

        private const int Particle_Count = 12;

        int fromId, targetId;
        public bool finish;
        /// <summary>
        /// The tether time before dispersal; each particle adds 0.2 seconds to it for its own life.
        /// </summary>
        float duration;

        /// <summary>
        /// Shared with every particle, and updated only while the first particle has not yet
        /// started dispersing.
        /// </summary>
        public Vector2 vect;

        public TetherEffect(int fromId, int targetId, float duration) {
            this.fromId = fromId;
            this.targetId = targetId;
            this.duration = duration;
        }

        public override void emit() {
            base.emit();

            // Indexes 0 to 11/12 space the particles along the tether without reaching the target.
            for(int i = 0; i < Particle_Count; i++)
                particles.Add(new TetherParticle(i / 12f, duration, this));
        }

        public override void stepActions(float step) {
            var from = getObj(fromId);
            var target = getObj(targetId);

            // If either end leaves the map, all particles switch to dispersing.
            if (from == null || target == null) {
                finish = true;
            } else
                if (particles.Count > 0 && (particles[0] as TetherParticle).stopDuration == -1) {
                    //world space instead of tile
                    this.position = from.position;
                    // Dividing by 40 gives particle units: an offset of (80, 0) becomes (2, 0).
                    vect = (target.position - from.position) / 40;
                }

            base.stepActions(step);
        }

        private GameObject getObj(int id) {
            GameObject obj;
            (parent.parent as CustomNodes.Map).objects.TryGetValue(id, out obj);
            return obj;
        }

        class TetherParticle : Particle {

            const float Disapate_Duration = 0.2f;
            const float Disapate_Range = 0.1f;

            float index;
            Vector2 tangMove;
            float addedAngle;
            public float stopDuration = -1;

            public TetherParticle(float index, float duration, ParticleSystem system) {
                this.index = index;
                // Life gets 0.2 seconds extra for the dispersal after the tether time ends.
                duration += Disapate_Duration;
                this.height = 0.8f;
                color = Color.Red;
                init(duration, system);

            }

            public override void setup(Random Rnd) {
                // Either plus or minus 45 degrees, so each particle breaks away to one side of the
                // tether direction.
                addedAngle = new Angle((Rnd.Next(2) * 2 - 1) * Angle.PI / 4, false).radians;
                base.setup(Rnd);
            }

            public override bool update(float time) {
                base.update(time);

                // Dispersal starts when the tether time runs out or the system is told to finish.
                if(totalTime >= duration - Disapate_Duration || (system as TetherEffect).finish) {
                    if(stopDuration == -1) {
                        var vect = (system as TetherEffect).vect;
                        Angle angle = new Angle(vect);
                        angle.radians += addedAngle;
                        this.tangMove = angle.position * (0.5f + 0.5f * (float)MainGame.Rnd.NextDouble());
                        // Particles end 0.2 to 0.3 seconds after dispersal begins, so none ends
                        // while still on the line.
                        stopDuration = totalTime + Disapate_Duration + ((float)MainGame.Rnd.NextDouble() * Disapate_Range);
                    }
                    this.position += tangMove * time;
                } else {
                    var vect = (system as TetherEffect).vect;
                    this.position = vect * index;
                }
                
                // The result of base update is ignored, so a particle ends only through
                // stopDuration, which can fall up to 0.1 seconds after its nominal life.
                return stopDuration != -1 && totalTime >= stopDuration;
            }

        }
    }
}
