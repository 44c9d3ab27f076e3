using System;
using JalbeVia.Data;
using JalbeVia.Data.Affixes;
using JalbeVia.Data.Items;
using JalbeVia.Tools;
using Newtonsoft.Json;

namespace JalbeVia.Structures
{
    /// <summary>
    /// An item in a slot: its type, stack count, flags and affix. Type -1 (Blank) and the default
    /// type 0 are both empty slots; GameData maps both to the blank Universal item. Sent as the
    /// type (short), count (byte), flags (byte) and affix type (short), in that order.
    /// </summary>
    public struct Item : IEquatable<Item>
    {
        public static readonly Item Blank = new Item(-1, 0, false);

        public short Type;
        public byte Count;
        public ItemFlags Flags;
        /// <summary>
        /// Type of the item's affix in GameData.Affixes; 0 or less means no affix.
        /// </summary>
        public short AffixType;

        /// <summary>
        /// Client-only display hint for tooltips; never sent and not part of equality.
        /// </summary>
        [JsonIgnore]
        public bool ShowMaxEssenceClaims;

        public Item(short type, byte count, bool soulbound)
        {
            Type = type;
            Count = count;
            Flags = soulbound ? ItemFlags.Soulbound : 0;
            AffixType = 0;
            ShowMaxEssenceClaims = false;
        }

        /// <summary>
        /// A single unbound item of the given type, e.g. one entry of a mystery box.
        /// </summary>
        public Item(short type) : this(type, 1, false)
        {
        }

        public Item(ByteReader r) : this()
        {
            Read(r);
        }

        [JsonIgnore]
        public bool IsBlank => Type == -1 || Type == 0;

        [JsonIgnore]
        public bool Soulbound
        {
            get => GetFlag(ItemFlags.Soulbound);
            set => SetFlag(ItemFlags.Soulbound, value);
        }

        [JsonIgnore]
        public bool CharacterBound
        {
            get => GetFlag(ItemFlags.CharacterBound);
            set => SetFlag(ItemFlags.CharacterBound, value);
        }

        [JsonIgnore]
        public bool HasBeenPickedUp
        {
            get => GetFlag(ItemFlags.HasBeenPickedUp);
            set => SetFlag(ItemFlags.HasBeenPickedUp, value);
        }

        [JsonIgnore]
        public bool Shiny
        {
            get => GetFlag(ItemFlags.Shiny);
            set => SetFlag(ItemFlags.Shiny, value);
        }

        /// <summary>
        /// The item's data from GameData.Shared, or null when the type is unknown.
        /// </summary>
        [JsonIgnore]
        public ItemData Data => GameData.Shared != null && GameData.Shared.Items.TryGetValue(Type, out ItemData data) ? data : null;

        /// <summary>
        /// The item's affix from GameData.Shared, or null when it has none.
        /// </summary>
        [JsonIgnore]
        public AffixData Affix => AffixType > 0 && GameData.Shared != null && GameData.Shared.Affixes.TryGetValue(AffixType, out AffixData affix) ? affix : null;

        // Bonuses the affix adds on top of the item; 0 without an affix.
        [JsonIgnore]
        public float AbilityCost => Affix?.AbilityCost ?? 0f;
        [JsonIgnore]
        public float AbilitySpeed => Affix?.AbilitySpeed ?? 0f;
        [JsonIgnore]
        public float StatusDuration => Affix?.StatusDuration ?? 0f;
        [JsonIgnore]
        public float EffectRadius => Affix?.EffectRadius ?? 0f;
        [JsonIgnore]
        public float PotionEfficacy => Affix?.PotionEfficacy ?? 0f;
        [JsonIgnore]
        public int ProjectileCount => Affix?.ProjectileCount ?? 0;

        private bool GetFlag(ItemFlags flag)
        {
            return (Flags & flag) != 0;
        }

        private void SetFlag(ItemFlags flag, bool value)
        {
            if (value)
                Flags |= flag;
            else
                Flags &= ~flag;
        }

        public void Write(ByteWriter w)
        {
            w.Write(Type);
            w.Write(Count);
            w.Write((byte)Flags);
            w.Write(AffixType);
        }

        public void Read(ByteReader r)
        {
            Type = r.ReadInt16();
            Count = r.ReadByte();
            Flags = (ItemFlags)r.ReadByte();
            AffixType = r.ReadInt16();
        }

        public bool Equals(Item other)
        {
            return Type == other.Type && Count == other.Count && Flags == other.Flags && AffixType == other.AffixType;
        }

        public override bool Equals(object obj)
        {
            return obj is Item other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Type, Count, Flags, AffixType);
        }

        public static bool operator ==(Item a, Item b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(Item a, Item b)
        {
            return !a.Equals(b);
        }
    }
}
