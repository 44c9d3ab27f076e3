/*
 * Serializes a projectile launch: Write emits position, varint owner and start ids, index and slot
 * bytes, angle, damage fields, the shot count, an optional angle gap, affix, texture and owner
 * type, and Read consumes the same sequence. Both methods share one ordering, so a field cannot
 * move in one alone.
 */
using JalbeVia.Geometry;
using JalbeVia.Tools;
using System;

namespace WelleMex.Packets.Stats
{
    public struct GameProjectile
    {
        public GamePoint Position;
        public int OwnerId; //varint
        public int StartId; //varint
        public byte Index;
        public float Angle;
        public ushort Damage; //varint
        public float DamageHealthPercent;
        public ushort ManaDamage; //varint
        public float DamageManaPercent;
        public byte Amount;
        public float AngleGap;
        public byte SlotIndex;
        public short AffixType; //varint
        public byte TextureIndex;
        public short OwnerType;
        public float AngleOffset;
        public byte PierceCount;

        public void Write(ByteWriter w)
        {
            w.Write(Position);
            w.WriteVarint(OwnerId);
            w.WriteVarint(StartId);
            w.Write(Index);
            // SlotIndex goes on the wire right after Index and ahead of Angle, which is not the
            // declaration order.
            w.Write(SlotIndex);
            w.Write(Angle);
            w.WriteVarint(Damage);
            w.Write(DamageHealthPercent);
            w.WriteVarint(ManaDamage);
            w.Write(DamageManaPercent);
            w.Write(Amount);
            // The angle gap is present only when more than one shot is fired; with Amount 1 or 0
            // its bytes are skipped, and Read must test the same condition to stay aligned.
            if (Amount > 1)
                w.Write(AngleGap);
            w.WriteVarint(AffixType);
            w.Write(TextureIndex);
            w.Write(OwnerType);
        }

        public void Read(ByteReader r)
        {
            Position = r.ReadPoint();
            OwnerId = r.ReadVarint();
            StartId = r.ReadVarint();
            Index = r.ReadByte();
            SlotIndex = r.ReadByte();
            Angle = r.ReadFloat();
            Damage = (ushort)r.ReadVarint();
            DamageHealthPercent = r.ReadFloat();
            ManaDamage = (ushort)r.ReadVarint();
            DamageManaPercent = r.ReadFloat();
            Amount = r.ReadByte();
            // A single shot sets AngleGap to 0, replacing any value an earlier Read left.
            AngleGap = Amount > 1 ? r.ReadFloat() : 0;
            AffixType = (short)r.ReadVarint();
            TextureIndex = r.ReadByte();
            OwnerType = r.ReadInt16();
        }
    }
}
