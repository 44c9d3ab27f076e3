/*
 * Defines the wire form of status effects: a single effect instance, and an array of instances
 * sent as a packet payload. Two values of either struct compare equal when their hash codes match,
 * and StatusPacketData serializes only each instance's effect and tier.
 */
using JalbeVia.Data;
using JalbeVia.Tools;

namespace WelleMex.Packets {
    public struct StatusEffectInstance {
        public int Id;
        public StatusEffect Effect;
        public byte Tier;
        public float Duration;

        /// <summary>
        /// Built from Effect, Tier and Id only, so Duration never affects hashing or equality.
        /// </summary>
        public override int GetHashCode() => ((((17 * 23) + Effect.GetHashCode()) * 23 + Tier.GetHashCode()) * 23 + Id.GetHashCode());

        public static bool operator ==(StatusEffectInstance a, StatusEffectInstance b) => a.Equals(b);

        public static bool operator !=(StatusEffectInstance a, StatusEffectInstance b) => !a.Equals(b);

        public override bool Equals(object obj) {
            if (!(obj is StatusEffectInstance)) return false;
            var a = (StatusEffectInstance)obj;

            return GetHashCode() == a.GetHashCode();
        }
    }

    public struct StatusPacketData {
        /// <summary>
        /// Shared empty value, built by the parameterless constructor below.
        /// </summary>
        public static StatusPacketData Default = new StatusPacketData();
        public StatusEffectInstance[] Statuses { get; set; }

        public StatusPacketData() {
            Statuses = new StatusEffectInstance[0];
        }

        /// <summary>
        /// A null array and an empty array both hash to 0 and so compare equal. Otherwise each
        /// element is folded in order, so the same instances in a different order give a different
        /// hash.
        /// </summary>
        public override int GetHashCode() {
            if (Statuses == null || Statuses.Length == 0)
                return 0;

            int hash = 19;
            foreach (var element in Statuses)
                hash = (hash * 31) + element.GetHashCode();

            return hash;
        }

        public static bool operator ==(StatusPacketData a, StatusPacketData b) => a.Equals(b);

        public static bool operator !=(StatusPacketData a, StatusPacketData b) => !a.Equals(b);

        public override bool Equals(object obj) {
            if (!(obj is StatusPacketData)) return false;
            var a = (StatusPacketData)obj;

            return GetHashCode() == a.GetHashCode();
        }

        /// <summary>
        /// Layout is one count byte, then an int32 effect and a tier byte for each instance.
        /// Because the count is a single byte, at most 255 entries can round-trip. Id and Duration
        /// are not sent.
        /// </summary>
        public void Write(ByteWriter w) {
            w.Write((byte)Statuses.Length);
            foreach (StatusEffectInstance instance in Statuses) {
                w.Write((int)instance.Effect);
                w.Write(instance.Tier);
            }
        }

        /// <summary>
        /// Mirrors Write, so instances read here keep the default Id and Duration of 0.
        /// </summary>
        public void Read(ByteReader r) {
            var length = r.ReadByte();

            Statuses = new StatusEffectInstance[length];

            for (int i = 0; i < length; i++) {
                var instance = new StatusEffectInstance {
                    Effect = (StatusEffect)r.ReadInt32(),
                    Tier = r.ReadByte()
                };

                Statuses[i] = instance;
            }
        }
    }
}
