/*
 * Creates the shared pools that entity and particle code draw reusable objects from. Init fills
 * each static field in turn: it builds a pool from a policy made by CreatePolicy and then adds
 * freshly constructed instances. Each policy carries three things: a factory that calls the type's
 * parameterless constructor, the type's Reset as the reinitializer, and a size constant as the
 * maximum. The pools do not depend on one another, so their order in Init does not matter, but
 * each loop must come after the assignment of its own field.
 */
using PoolSharp;
using System;
using FensaLia.Darza.Game.Objects.Map;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.ParticleSystems;
using FensaLia.Darza.Game.ParticleSystems.Effects.Data;
using FensaLia.Darza.Game.ParticleSystems.Weather;

namespace FensaLia
{
    /// <summary>
    /// Holds one shared pool per pooled object and particle type; Init must run before any pool is
    /// used, since every field is null until then.
    /// </summary>
    public static class Allocations
    {
        /// <summary>
        /// This constant, like Blast_Particle_Size, Bomb_Particle_Size and Basic_Particle_Size, is
        /// 2000, the largest size here, so these four pools cost the most at startup.
        /// </summary>
        public const int Static_Object_Pool_Size = 2000;
        public static Pool<StaticObject> StaticObjects;
        /// <summary>
        /// Pool sizes are used both as the policy maximum and as the pre-fill count, so changing
        /// one constant changes both.
        /// </summary>
        public const int Enemy_Pool_Size = 500;
        public static Pool<Enemy> Enemies;
        /// <summary>
        /// Projectile_Pool_Size and Object3d_Pool_Size are both 1000, and the StaticObjectFlat fill
        /// loop also counts to Object3d_Pool_Size.
        /// </summary>
        public const int Projectile_Pool_Size = 1000;
        public static Pool<Projectile> Projectiles;
        public const int Character_Pool_Size = 200;
        public static Pool<Character> Characters;
        public const int Object3d_Pool_Size = 1000;
        public static Pool<Object3d> Object3ds;
        /// <summary>
        /// This constant sets only the policy maximum for StaticObjectFlat, because that pool's
        /// fill loop uses a different bound.
        /// </summary>
        public const int Static_Object_Flat_Pool_Size = 200;
        public static Pool<StaticObjectFlat> StaticObjectFlat;
        /// <summary>
        /// The particle constants play the same dual role as the object pool sizes: each is passed
        /// to CreatePolicy as the maximum and used as the bound of the matching fill loop.
        /// </summary>
        public const int Blast_Particle_Size = 2000;
        public const int Bomb_Particle_Size = 2000;
        public const int Guild_Banner_Particle_Size = 500;
        public const int Splash_Particle_Size = 500;
        public const int Tether_Particle_Size = 500;
        /// <summary>
        /// Changing this value also resizes LootBoostParticles, which has no size constant of its
        /// own.
        /// </summary>
        public const int Weather_Particle_Size = 500;
        public const int Basic_Particle_Size = 2000;

        /// <summary>
        /// These particle pools hold per-particle data objects that are reset through their own
        /// Reset methods in the same way as the entity pools.
        /// </summary>
        public static Pool<BlastParticleData> BlastParticles;
        public static Pool<BombParticleData> BombParticles;
        public static Pool<GuildBannerParticle> GuildBannerParticles;
        public static Pool<SplashParticleData> SplashParticles;
        public static Pool<TetherParticleData> TetherParticles;
        public static Pool<WeatherParticleData> WeatherParticles;
        public static Pool<LootBoostParticleData> LootBoostParticles;
        public static Pool<ParticleData> BasicParticles;

        /// <summary>
        /// Each pool is built with a policy and then pre-filled with that many instances, so early
        /// gameplay takes existing objects instead of allocating.
        /// </summary>
        public static void Init()
        {
            // The factory lambda's parameter e is the pool, which the factory never reads. Every
            // pool in Init is built with this same two-step pattern of policy first, then
            // pre-fill.
            StaticObjects = new Pool<StaticObject>(CreatePolicy<StaticObject>(e => new StaticObject(),
                Static_Object_Pool_Size, so => so.Reset()));
            // Every fill loop constructs objects directly rather than through the factory.
            // Counting each loop's bound, Init constructs 14,200 objects in total: 2000 + 500 +
            // 1000 + 200 + 1000 + 1000 + 2000 + 2000 + 500 × 5 + 2000.
            for (int i = 0; i < Static_Object_Pool_Size; i++)
                StaticObjects.Add(new StaticObject());

            Enemies = new Pool<Enemy>(CreatePolicy<Enemy>(e => new Enemy(),
                Enemy_Pool_Size, e => e.Reset()));
            for (int i = 0; i < Enemy_Pool_Size; i++)
                Enemies.Add(new Enemy());

            Projectiles = new Pool<Projectile>(CreatePolicy<Projectile>(e => new Projectile(),
                Projectile_Pool_Size, prj => prj.Reset()));
            for (int i = 0; i < Projectile_Pool_Size; i++)
                Projectiles.Add(new Projectile());

            // At 200, Characters is the smallest entity pool, equal to
            // Static_Object_Flat_Pool_Size.
            Characters = new Pool<Character>(CreatePolicy<Character>(e => new Character(),
                Character_Pool_Size, c => c.Reset()));
            for (int i = 0; i < Character_Pool_Size; i++)
                Characters.Add(new Character());

            Object3ds = new Pool<Object3d>(CreatePolicy<Object3d>(e => new Object3d(),
                Object3d_Pool_Size, obj3d => obj3d.Reset()));
            for (int i = 0; i < Object3d_Pool_Size; i++)
                Object3ds.Add(new Object3d());

            // The pre-fill loop for this pool counts to Object3d_Pool_Size (1000), not
            // Static_Object_Flat_Pool_Size (200).
            StaticObjectFlat = new Pool<StaticObjectFlat>(CreatePolicy<StaticObjectFlat>(e => new StaticObjectFlat(),
                Static_Object_Flat_Pool_Size, staticObjectFlat => staticObjectFlat.Reset()));
            for (int i = 0; i < Object3d_Pool_Size; i++)
                StaticObjectFlat.Add(new StaticObjectFlat());

            // The particle pools below repeat the entity pattern, with the Reset method of each
            // data type as the reinitializer.
            BlastParticles = new Pool<BlastParticleData>(CreatePolicy<BlastParticleData>(e => new BlastParticleData(),
                Blast_Particle_Size, blastParticle => blastParticle.Reset()));
            for (int i = 0; i < Blast_Particle_Size; i++)
                BlastParticles.Add(new BlastParticleData());

            BombParticles = new Pool<BombParticleData>(CreatePolicy<BombParticleData>(e => new BombParticleData(),
                Bomb_Particle_Size, bombParticle => bombParticle.Reset()));
            for (int i = 0; i < Bomb_Particle_Size; i++)
                BombParticles.Add(new BombParticleData());

            GuildBannerParticles = new Pool<GuildBannerParticle>(CreatePolicy<GuildBannerParticle>(e => new GuildBannerParticle(),
                Guild_Banner_Particle_Size, guildBannerParticle => guildBannerParticle.Reset()));
            for (int i = 0; i < Guild_Banner_Particle_Size; i++)
                GuildBannerParticles.Add(new GuildBannerParticle());

            SplashParticles = new Pool<SplashParticleData>(CreatePolicy<SplashParticleData>(e => new SplashParticleData(),
                Splash_Particle_Size, splashParticle => splashParticle.Reset()));
            for (int i = 0; i < Splash_Particle_Size; i++)
                SplashParticles.Add(new SplashParticleData());

            TetherParticles = new Pool<TetherParticleData>(CreatePolicy<TetherParticleData>(e => new TetherParticleData(),
                Tether_Particle_Size, tetherParticle => tetherParticle.Reset()));
            for (int i = 0; i < Tether_Particle_Size; i++)
                TetherParticles.Add(new TetherParticleData());

            WeatherParticles = new Pool<WeatherParticleData>(CreatePolicy<WeatherParticleData>(e => new WeatherParticleData(),
                Weather_Particle_Size, weatherParticle => weatherParticle.Reset()));
            for (int i = 0; i < Weather_Particle_Size; i++)
                WeatherParticles.Add(new WeatherParticleData());

            // This pool reuses the weather particle size, 500, for both its maximum and its
            // pre-fill count.
            LootBoostParticles = new Pool<LootBoostParticleData>(CreatePolicy<LootBoostParticleData>(e => new LootBoostParticleData(),
                Weather_Particle_Size, lootboostParticle => lootboostParticle.Reset()));
            for (int i = 0; i < Weather_Particle_Size; i++)
                LootBoostParticles.Add(new LootBoostParticleData());

            // BasicParticles holds the base ParticleData type and is the last pool Init creates,
            // so every field is assigned only after this loop finishes.
            BasicParticles = new Pool<ParticleData>(CreatePolicy<ParticleData>(e => new ParticleData(),
                Basic_Particle_Size, basicParticle => basicParticle.Reset()));
            for (int i = 0; i < Basic_Particle_Size; i++)
                BasicParticles.Add(new ParticleData());
        }

        /// <summary>
        /// Builds a policy whose ReinitializeObject (the types' Reset) is applied according to
        /// PooledItemInitialization.Return, and which caps the pool at poolSize.
        /// </summary>
        static PoolPolicy<T> CreatePolicy<T>(Func<IPool<T>, T> factory, int poolSize, Action<T> reinitializeObject)
        {
            // The factory ignores the pool argument; the same plain constructor used for
            // pre-filling makes any extra instance.
            return new PoolPolicy<T>
            {
                Factory = factory,
                InitializationPolicy = PooledItemInitialization.Return,
                MaximumPoolSize = poolSize,
                ReinitializeObject = reinitializeObject,
            };
        }
    }
}
