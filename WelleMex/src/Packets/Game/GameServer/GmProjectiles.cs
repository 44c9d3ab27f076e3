/*
 * Batches projectiles under one ProjectilesId. The payload is the id, then a varint-counted list
 * of GameProjectile entries, then a varint-counted list of AoeProjectile entries, each entry
 * encoding itself. Read rebuilds both lists in that order, so the two counts and sections must
 * stay where they are.
 */
using System;
using System.Collections.Generic;
using JalbeVia.Tools;
using WelleMex.Packets.Stats;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmProjectiles : GmPacket
    {
        public int ProjectilesId;
        
        public GameProjectile[] Projectiles;
        public AoeProjectile[] Aoes;
        public override GmPacketType Type => GmPacketType.Projectiles;

        public override void Write(ByteWriter w)
        {
            w.WriteVarint(ProjectilesId);
            
            // Both arrays must be set before Write runs. Each count comes before its entries so
            // Read knows how many to pull.
            w.WriteVarint(Projectiles.Length);
            foreach (GameProjectile projectile in Projectiles)
                projectile.Write(w);
            
            w.WriteVarint(Aoes.Length);
            foreach (AoeProjectile aoe in Aoes)
                aoe.Write(w);
        }

        public override void Read(ByteReader r)
        {
            ProjectilesId = r.ReadVarint();
            
            int projectileCount = r.ReadVarint();
            // Rejecting a negative count keeps a corrupt length from silently yielding an empty
            // list and then misreading the AOE section that follows.
            if (projectileCount < 0) throw new OverflowException();
            List<GameProjectile> projectiles = new List<GameProjectile>();
            for (int i = 0; i < projectileCount; i++)
            {
                GameProjectile projectile = new GameProjectile();
                projectile.Read(r);
                projectiles.Add(projectile);
            }
            Projectiles = projectiles.ToArray();

            int aoeCount = r.ReadVarint();
            if (aoeCount < 0) throw new OverflowException();
            List<AoeProjectile> aoes = new List<AoeProjectile>();
            for (int i = 0; i < aoeCount; i++)
            {
                AoeProjectile aoe = new AoeProjectile();
                aoe.Read(r);
                aoes.Add(aoe);
            }
            Aoes = aoes.ToArray();
        }
    }
}
