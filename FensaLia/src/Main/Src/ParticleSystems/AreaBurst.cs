/*
 * Particle effects for area attacks. AreaBurst sends ten particles outward along evenly spaced
 * angles to a given radius, and each leaves a short trail. BombEffect throws one particle in an
 * arc from its position to a target offset, dropping shrinking flares along the way. When that
 * particle lands, it starts an AreaBurst at the impact point and asks the grandparent Map to apply
 * area damage. Particles add their trail and flare particles to the owning system's particle list
 * while they update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Src.CustomNodes;
using FensaLia.Main.Src.GameObjects;
using FensaLia.Main.Engine;
using FensaLia.Main.Engine.Actions;

namespace FensaLia.Main.Src.ParticleSystems {
    public class AreaBurst : ParticleSystem {
        float radius;
        public AreaBurst(float radius, Color color) {
            this.radius = radius;
            this.color = color;
        }
        public AreaBurst(float radius) {
            this.radius = radius;
        }

        public override void emit() {
            base.emit();

            const int PARTICLE_COUNT = 10;
            float spacing = Angle.PI * 2 / PARTICLE_COUNT;

            for (int i = 0; i < PARTICLE_COUNT; i++) {
                // The half-spacing offset rotates the ring: with 10 particles the spacing is 36
                // degrees, so the angles are 18, 54, ... 342.
                float angle = spacing * i + spacing / 2;
                particles.Add(new AreaBurstParticle(radius, angle, 2, this) { color = this.color });
            }
        }
    }
    public class AreaBurstParticle : Particle {
        float distance;
        float angle;

        int trailCount = 0;
        int trailMax = 8;

        public AreaBurstParticle(float distance, float angle, float size, ParticleSystem system) {
            this.distance = distance;
            this.angle = angle;
            this.size = size;
            init(0.2f, system);

        }

        public override void setup(Random Rnd) {
            base.setup(Rnd);
        }

        public override bool update(float time) {
            base.update(time);

            // Trail drops are evenly spaced over the 0.2 s life: with trailMax 8, drop n waits
            // until totalTime passes 0.025*(n+1). There is at most one drop per update, and never
            // more than eight.
            float trailTime = duration / trailMax * (trailCount + 1);
            if (totalTime > trailTime && trailCount < trailMax) {
                const float trailSize = 0.3f;
                SizeOutParticle spSmoke = new SizeOutParticle(trailSize - 0.2f, trailSize, system) { color = color };
                // The trail copies the position before this frame's move, so it lags one step
                // behind the particle.
                spSmoke.position = position;
                system.particles.Add(spSmoke);
                trailCount++;
            }


            // Moves linearly from the system origin toward radius along its angle: with radius 4,
            // the particle is 2 units out at half its life.
            float fraction = totalTime / duration;
            position.X = (float)Math.Cos(angle) * distance * fraction;
            position.Y = (float)Math.Sin(angle) * distance * fraction;

            return totalTime > duration;
        }
    }

    public class BombEffect : ParticleSystem {
        Vector2 target;
        float bombRadius;
        Entity owner;
        int damage;
        int projId;
        bool self;

        public override void dispose() {
            base.dispose();
            owner = null;
        }

        public BombEffect(int projId, Vector2 target, float bombRadius, Color color, Entity owner, int damage, bool self) {
            this.projId = projId;
            this.target = target;
            this.bombRadius = bombRadius;
            this.color = color;
            this.owner = owner;
            this.damage = damage;
            this.self = self;
        }

        /// <summary>
        /// Damage is centered at position + target*40, the same point where BombParticle starts the
        /// burst. The grandparent must be a Map for the cast to work.
        /// </summary>
        public void hit() {
            (parent.parent as CustomNodes.Map).aoeHit(projId, damage, bombRadius, position + target * 40, owner, self);
        }

        public override void emit() {
            base.emit();

            particles.Add(new BombParticle(target, bombRadius, 2, this) { color = this.color });
        }

        public override void draw(SpriteBatch spriteBatch, Vector2 currentPosition, float currentRotation, Vector2 currentScale, float currentAlpha) {
            // Sorting by Y before drawing makes higher-Y particles draw later, on top of those
            // above them.
            particles.Sort((Particle a, Particle b) => a.position.Y.CompareTo(b.position.Y));
            base.draw(spriteBatch, currentPosition, currentRotation, currentScale, currentAlpha);
        }

        class BombParticle : Particle {
            Vector2 target;
            float maxSize;
            float bombRadius;
            float velocity;
            float acceleration;

            const float fly_duration = 1.5f;

            float spawnTime = 0.05f;

            public BombParticle(Vector2 target, float bombRadius, float size, BombEffect system) {
                this.bombRadius = bombRadius;
                this.target = target;

                this.maxSize = size;

                this.height = 1;
                velocity = 15;
                // An acceleration of -2v/T takes vertical speed from 15 to -15 over 1.5 s, so
                // height rises to about 6.6 at the midpoint and comes back to roughly its start of
                // 1 at landing. It is approximate because height is stepped before velocity
                // changes.
                acceleration = -velocity * 2 / fly_duration;

                init(fly_duration, system);
            }

            public override bool update(float time) {
                base.update(time);

                float fraction = totalTime / duration;

                // Ground position moves linearly to target while height follows the arc, so the
                // throw covers the distance in exactly fly_duration.
                position = target * fraction;
                height += velocity * time;
                velocity += acceleration * time;

                // Size tracks height: it is 0.6 at height 1 and about 2 at the peak of about 6.6.
                size = height * 0.25f + 0.35f;

                spawnTime -= time;
                if (spawnTime <= 0) {
                    // The first flare appears after 0.05 s, then one follows every 0.06 s.
                    spawnTime = 0.06f;

                    system.particles.Add(new BombFlareParticle(position, height, size, system) { color = color });
                }

                if (fraction >= 1) {
                    // The burst uses the same position*40 scaling as hit, so the visual and the
                    // damage share one point.
                    system.parent.runParticleEffect(new AreaBurst(bombRadius, this.color), system.position + position * 40, 0.5f);
                    (system as BombEffect).hit();
                }

                return fraction >= 1;
            }
        }

        class BombFlareParticle : Particle {
            Vector2 start;
            Vector2 move;
            float startSize;

            public BombFlareParticle(Vector2 start, float height, float size, ParticleSystem system) {
                this.start = start;
                this.position = start;
                this.startSize = size;
                this.height = height;
                init(0.5f, system);
            }

            public override void setup(Random Rnd) {
                base.setup(Rnd);
                // Each flare drifts 0.2 units in a random direction while it shrinks linearly to
                // zero over 0.5 s.
                move = new Angle((float)Rnd.NextDouble() * (float)Math.PI * 2, false).position * 0.2f;
            }

            public override bool update(float time) {
                base.update(time);

                var fraction = totalTime / duration;
                position = start + move * fraction;
                size = startSize * (1 - fraction);

                return fraction >= 1;
            }
        }

    }
}
