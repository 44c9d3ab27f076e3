/*
 * Defines a node that owns short-lived particles, the base particle type, and a particle that
 * shrinks away. The system draws nothing itself. When attached, it adds itself to its parent's
 * particleSystems, so the parent's Node.draw merges these particles into its layer-sorted list,
 * and each particle calls back into drawParticle. stepActions ages every particle and drops those
 * whose update reports them finished. Particle positions are in units of 40 pixels relative to the
 * system.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine.Textures;
using FensaLia.Main.Engine.Scenes;

namespace FensaLia.Main.Engine.Nodes
{
	public class ParticleSystem : Node
	{
        public List<Particle> particles = new List<Particle>();
        public string particle = "PlainParticle";
        public Rectangle source;

        protected bool useParentsCoordinates = false;
        Vector2 lastPosition = Vector2.Zero;

        public float height;

        public virtual void emit()
        {
            // Picks the first particle region from the game-object sheet as the sprite region for
            // drawing.
            source = TextureLibrary.GameObjects.particle(0);
        }

        public override void dispose()
        {
            base.dispose();

            foreach(var d in particles)
                d.dispose();
            particles.Clear();
        }

        public override void draw(SpriteBatch spriteBatch, Vector2 currentPosition, float currentRotation, Vector2 currentScale, float currentAlpha)
        {
        }

        /// <summary>
        /// Converts the particle's position from 40-pixel units, lifts it by half the combined
        /// particle and system height, and rotates it with the system. The sprite is offset by half
        /// its scaled width on both axes. The particle's own rotation is passed as is, not combined
        /// with currentRotation.
        /// </summary>
        public void drawParticle(Particle p, SpriteBatch spriteBatch, Vector2 currentPosition, float currentRotation, Vector2 currentScale, float currentAlpha)
        {
            if(hidden)
                return;
            if(TextureLibrary.GameObjects.sheets[0] != null)
                spriteBatch.Draw(TextureLibrary.GameObjects.sheets[0],
                    currentPosition + rotatePos(currentRotation, position * currentScale) + rotatePos(currentRotation + rotation, (p.position - new Vector2(0.0f, (p.height + height) / 2)) * 40 * currentScale * scale)
                                    - new Vector2(source.Width * p.size * currentScale.X / 2), source, p.color * currentAlpha, p.rotation, Vector2.Zero, new Vector2(p.size) * currentScale, SpriteEffects.None, 0);
        }

        public Rectangle sourceForIndex(int index)
        {
        return TextureLibrary.GameObjects.particle(index);
        }

        /// <summary>
        /// With useParentsCoordinates set, particles are shifted opposite to the system's movement
        /// (converted to particle units), so they stay put relative to the parent while the system
        /// moves. No shift happens while the previous position is exactly the origin, including the
        /// first step.
        /// </summary>
        public override void stepActions(float step)
        {
            base.stepActions(step);
            if(useParentsCoordinates)
            { 
                if(lastPosition.X != 0 || lastPosition.Y != 0)
                {
                    var change = (position - lastPosition) / 40;
                    foreach(var p in particles)
                        p.position -= change;
                }
                lastPosition = position;
            }
            for(int i = 0; i < particles.Count; i++)
            {
                if(particles[i].update(step))
                {
                    particles[i].dispose();
                    particles.RemoveAt(i);
                    i--;
                }
            }
        }

		Scene _registered;
        /// <summary>
        /// Registers with the scene unconditionally, not only when actions exist, since particles
        /// must age every step, and remembers that scene so onRemove can unregister from it.
        /// Requires a parent, whose particleSystems list is how the particles get drawn.
        /// </summary>
        public override void onAdd()
        {
            base.onAdd();
			scene.registerForUpdate(this);
            parent.particleSystems.Add(this);
            _registered = scene;
        }
        public override void onRemove()
        {
            base.onRemove();        
			if(_registered != null)
			   _registered.removeUpdatingNode(this);
            if(parent != null)
                parent.particleSystems.Remove(this);
			_registered = null;
        }
	}

    public class Particle: ILayerable
    {
        public ParticleSystem system;
        public Vector2 position = Vector2.Zero;
        public Color color = Color.White;
        public float rotation = 0;
        public float size = 1;
        public float duration = 1;
        public float totalTime = 0;

        public float height = 0;

        public int addOrder
        {
            get { return 0;}
        }
        /// <summary>
        /// Uses the same 40-pixel unit as drawing, so particles sort by on-screen Y among the
        /// parent's children; a system at y 100 with a particle at y 0.5 gives layer 120.
        /// </summary>
        public float layer
        {
            get
            {
                if(system == null)
                    return 0f;
                return system.position.Y + position.Y * 40;
            }
        }

        public Particle()
        {
        }

        /// <summary>
        /// Expected to run from a subclass constructor; setup calls update(0), so a subclass can
        /// compute its initial state through update.
        /// </summary>
        protected virtual void init(float duration, ParticleSystem system)
        {
            this.duration = duration;
            this.system = system;
            setup(MainGame.Rnd);
        }

        public virtual void setup(Random Rnd)
        {
            update(0);
        }
        
        public float NextFloat(Random Rnd)
        {
            return (float)Rnd.NextDouble();
        }

        /// <summary>
        /// Returns true once the accumulated time exceeds duration, which tells the system to
        /// dispose and remove the particle.
        /// </summary>
        public virtual bool update(float time)
        {
            totalTime += time;
            return totalTime > duration;
        }

        public virtual void draw(SpriteBatch spriteBatch, Vector2 currentPosition, float currentRotation, Vector2 currentScale, float currentAlpha)
        {
            if(system != null)
                system.drawParticle(this, spriteBatch, currentPosition, currentRotation, currentScale, currentAlpha);
        }

        public virtual void dispose()
        {
            system = null;
        }
    }


    public class SizeOutParticle : Particle
    {
        float sizeAfter;

        public SizeOutParticle(
            float sizeAfter,
            float duration, ParticleSystem system) : base()
        {
            this.sizeAfter = sizeAfter;
            init(duration, system);
        }

        public override void setup(Random Rnd)
        {
            base.setup(Rnd);
        }

        /// <summary>
        /// The base result is ignored, so the lifetime ends only when size reaches zero.
        /// </summary>
        public override bool update(float time)
        {
            base.update(time);

            float full = totalTime / duration;

            // Once sizeAfter seconds have elapsed, size shrinks; the particle ends when size
            // reaches 0.
            if(totalTime >= sizeAfter)
            {
                float r = duration - sizeAfter;
                // Since duration × full equals totalTime, this is 1 - (totalTime -
                // sizeAfter)/(duration - sizeAfter); with duration 2 and sizeAfter 1, size is 0.5
                // at 1.5 seconds and 0 at 2.
                size = 1.0f - ((duration * (full) - sizeAfter) / r);
            }
            return size <= 0;
        }
    }
}
