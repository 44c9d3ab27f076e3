/*
 * Keeps a chain of gravestone sprites rising from below the owner in world space. The sprite comes
 * from the "Gravestone-0" object entry, and the constructor emits one particle. Each particle
 * fades over one second and emits a single successor when its alpha passes 0.6, so about two or
 * three are alive at once.
 */
using JalbeVia.Tools;
using FensaLia.Data;
using FensaLia.Graphics;
using Microsoft.Xna.Framework;
using PoolSharp;
using System;

namespace FensaLia.Darza.Game.ParticleSystems.Effects.SkinEffects
{
    public class ReviveEffect : ParticleSystem<ParticleData>
    {
        private const float Revive_Size = 0.25f;

        private const float Alpha_Threshold = 0.6f;

        private readonly GameTexture _texture;
        private readonly Rectangle _coords;

        private readonly Vector2 _size;

        protected override bool InWorldSpace => true;


        public ReviveEffect()
        {
            GameObjectRender = true;

            var objInfo = JalbeVia.Data.GameData.Shared.ObjectsId["Gravestone-0"];
            var obj = TextureManager.GetSprite(objInfo.File, (int)objInfo.Index);
            _texture = obj.Texture;
            _coords = obj.Coords;
            _size = new Vector2(Revive_Size, Revive_Size);

            Emit(1, 0);
        }

        protected override void DrawParticleGameObject(GameRenderer renderer, float alpha, Vector3 position, Vector3 scale, float sin, float cos, ParticleData data)
        {
            var pos = Nodes.Node.RotateXYOrigin(data.Position * scale, sin, cos);
            var size = _size *
                new Vector2(data.Scale.X * scale.X, data.Scale.Y * scale.Y);

            renderer.DrawGameObject(_texture, _coords, position + pos, size * -0.5f, size, 0f, 1f, 
                data.Color * (alpha * data.Alpha), Color.Black * alpha * data.Alpha, false);
        }

        private void Emit(int amount, int tag)
        {
            
            for (int i = 0; i < amount; i++)
            {
                var data = Allocations.BasicParticles.Take();

                data.Initialized = true;
                data.FromPool = true;

                data.Tag = tag;

                // X spreads from -0.5 to 0.5 around the owner, Y sits at 0.1 and Z starts between
                // -1 and -0.6.
                data.Position = new Vector3((float)(dRandom.NextDouble() - 0.5), 0.1f, 
                    (float)(dRandom.NextDouble() * 0.4 - 1f));

                data.Scale = Vector3.One;

                data.Color = Color.White;

                data.Alpha = 1f;

                _particles.Add(data);
            }
        }

        protected override ParticleData UpdateParticle(ParticleData data, ClientTime time, out bool remove)
        {
            var alpha = data.Alpha - time.ElapsedSec;

            // Over the one-second life Z climbs about 0.67, so a particle starting at -1 ends near
            // -0.33.
            data.Position.Z += time.ElapsedSec / 1.5f;

            // At 1 per second the threshold is crossed 0.4 s after spawn, and only once per
            // particle.
            if (data.Alpha > Alpha_Threshold && alpha <= Alpha_Threshold)
            {
                Emit(1, 0);
            }

            data.Alpha = alpha;
            // The particle is removed once alpha reaches 0, about one second after it spawned.
            remove = alpha <= 0f;

            return data;
        }

        protected override void SortParticles()
        { }
    }
}
