/*
 * Carries an area-effect projectile inside a packet. Write emits Target, the varint ids, the index
 * byte, the damage values and the float percentages in one fixed order, and Read consumes them in
 * exactly that order. Any change must be made to both methods in the same position.
 */
using JalbeVia.Data;
using JalbeVia.Geometry;
using JalbeVia.Tools;
using System;

namespace WelleMex.Packets.Stats
{
    public struct AoeProjectile
    {
        public GamePoint Target;
        public int OwnerId; //varint
        public short OwnerType; //varint
        public int ProjId; //varint
        public byte Index;
        public ushort Value; //varint
        public float DamageHealthPercent;
        public ushort ManaDamage; //varint
        public float DamageManaPercent;
        public bool Heals;
        public float Radius;
        public float Delay;
        public ProjBombDesc Data;
        public short AffixType; //varint

        public void Write(ByteWriter w)
        {
            w.Write(Target);
            // The fields marked varint go through WriteVarint here and ReadVarint below; a plain
            // Write on one side would misalign every field that follows.
            w.WriteVarint(OwnerId);
            w.WriteVarint(OwnerType);
            w.WriteVarint(ProjId);
            w.Write(Index);
            w.WriteVarint(Value);
            w.Write(DamageHealthPercent);
            w.WriteVarint(ManaDamage);
            w.Write(DamageManaPercent);
            w.WriteVarint(AffixType);
        }

        public void Read(ByteReader r)
        {
            Target = r.ReadPoint();
            OwnerId = r.ReadVarint();
            // ReadVarint yields an int, and the unchecked casts to short and ushort keep the low
            // bits, so values written from these narrower fields come back unchanged.
            OwnerType = (short)r.ReadVarint();
            ProjId = r.ReadVarint();
            Index = r.ReadByte();
            Value = (ushort)r.ReadVarint();
            DamageHealthPercent = r.ReadFloat();
            ManaDamage = (ushort)r.ReadVarint();
            DamageManaPercent = r.ReadFloat();
            AffixType = (short)r.ReadVarint();
        }
    }
}
