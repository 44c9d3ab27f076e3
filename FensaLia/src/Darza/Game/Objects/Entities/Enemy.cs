/*
 * Handles the client-side enemy life cycle. When entering the world it attaches the particle
 * effect named in its data. When it is removed while dead, it plays a death sound and death
 * effect. A reset after use adds it to Allocations.Enemies.
 */
using Microsoft.Xna.Framework.Graphics;
using FensaLia.Graphics;
using JalbeVia.Data;
using JalbeVia.Tools;
using Microsoft.Xna.Framework;
using FensaLia.Darza.Game.Objects.Components;
using FensaLia.Darza.Game.ParticleSystems;
namespace FensaLia.Darza.Game.Objects.Entities
{
    public class Enemy : Entity
    {
        public Enemy() { }
        public Enemy(GameObjectData data) : base(data) {
        }

        public override void Set(GameObjectData data)
        {
            base.Set(data);
        }

        public override void Reset() {
            // Only an instance that was initialized before base.Reset is added to the pool.
            bool wasInit = Initialized;
            base.Reset();
            if (!wasInit) {
                return;
            }
            Allocations.Enemies.Add(this);
        }

        public override void AddedToWorld(World world) {
            base.AddedToWorld(world);
            // An empty Effect string means the enemy has no particle system.
            if(Data.Effect != "") {
                CurrentSkinEffect = ParticleSystems.ParticleSystem<ParticleData>.GetParticleSystem(Data.Effect);
            } else {
                CurrentSkinEffect = null;
            }
        }

        public override void RemovedFromWorld(World world) {
            // Runs before base.RemovedFromWorld. The death effect is sized by Size.X, placed at
            // the current Position, and added to the top particle layer.
            if (Dead) {
                PlaySfx(SoundEffectAction.Death, 0f);
                var effect = new ParticleSystems.Effects.SAODeathEffect(this, Size.X);
                effect.Position = Position;
                World.Shared?.TopParticleLayer.AddChild(effect);
            }
            base.RemovedFromWorld(world);
        }
    }
}
