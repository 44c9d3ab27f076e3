/*
 * Base for weather particle systems. Subclasses supply Emit, the sprites and the per-particle
 * rules, while this class handles emission timing, drawing and a timed stop. Emitting gates the
 * cooldown loop. Stop switches Update into a countdown that ends by calling the callback and
 * removing the node.
 */
using System;
using FensaLia.Data;
using JalbeVia.Tools;
using FensaLia.Darza.Game;
using FensaLia.Darza.Game.ParticleSystems;
using FensaLia.Nodes;
using FensaLia.Graphics;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.ParticleSystems
{
    public abstract class WeatherSystem : ParticleSystem<WeatherParticleData>
    {

        public bool Emitting;
        public World World;

        protected Sprite[] sprites;

        public bool ForceRemove;
        
       
        /// <summary>
        /// Focus is recomputed on every read, so World and its Tilemap must be non-null.
        /// </summary>
        public Vector3 Focus
        {
            get { return new Vector3((float)World.Tilemap.FocusX, (float)World.Tilemap.FocusY, 0f); }
        }

        protected virtual int EmitMin
        {
            get { return 1; }
        }

        protected virtual int EmitMax
        {
            get { return 1; }
        }

        protected virtual float EmitDelay
        {
            get { return 1f; }
        }

        /// <summary>
        /// The first batch comes after 0.2 s; after that, one batch every EmitDelay.
        /// </summary>
        protected float cooldown = 0.2f;
        /// <summary>
        /// Seconds between Stop and removal. It is never reset, so calling Stop again does not
        /// restart the wait; it only replaces the callback.
        /// </summary>
        protected float stoppingTime = 5f;

        private bool stopping;
        private Action stopped_callback;

        public WeatherSystem(World world)
        {
            World = world;
        }

        protected override void DrawParticleGameObject(GameRenderer renderer, float alpha, Vector3 position, Vector3 scale, float sin, float cos, WeatherParticleData data)
        {
            // The particle position is rotated and scaled by the node's transform before the node
            // position is added.
            var p = position + (Nodes.Node.RotateXYOrigin(data.Position, sin, cos) * scale);

            var size = data.Size * new Vector2(scale.X, scale.Y);

            // Rotation is passed as its sine and cosine, and the colour is multiplied by the
            // particle's alpha.
            renderer.DrawGameObject(sprites[data.Sprite].Texture, sprites[data.Sprite].Coords, p, size * -0.5f, size, (float)Math.Sin(data.Rotation), ((float)Math.Cos(data.Rotation)), data.Color * data.Alpha, Color.Black * alpha * data.Alpha, false, 0f, -1, -1, SampleStates.Point, 0f, null, true, false, true);
        }

        protected abstract void Emit();

        public void Stop(Action callback = null)
        {
            stopping = true;
            stopped_callback = callback;
        }

        public override void Update(ClientTime time)
        {
            base.Update(time);

            // While stopping, emission is halted, but base.Update still moves existing particles
            // until removal.
            if (stopping) {
                stoppingTime -= time.ElapsedSec;
                if (stoppingTime <= 0f) {
                    if (stopped_callback != null)
                        stopped_callback();

                    RemoveFromParent();
                    
                }

                return;
            }

            if (Emitting)
            {
                cooldown -= time.ElapsedSec;
                if (cooldown <= 0f)
                {
                    cooldown = EmitDelay;

                    // With no tilemap the batch is skipped, but the cooldown has already been
                    // reset.
                    if (World.Tilemap != null) {
                        // Batch size comes from dRandom.Next over EmitMin and EmitMax. Each Emit
                        // call adds one particle, or none if the subclass cap is reached.
                        var amount = dRandom.Next(EmitMin, EmitMax);

                        while (amount-- > 0) {
                            Emit();
                        }
                    }
                }
            }

        }
    }



    


}
