using System;

namespace JalbeVia.Data.Items
{
    /// <summary>
    /// What an item costs in essence when it is exchanged: the essence kind, the cost and how
    /// many times one player may claim it. A value type, so each item holds its own copy;
    /// None (EssenceType.None) marks an item that cannot be exchanged.
    /// </summary>
    public struct EssenceReward : IEquatable<EssenceReward>
    {
        public static readonly EssenceReward None = new EssenceReward
        {
            EssenceType = EssenceType.None,
            Cost = 0,
            MaxClaims = 0
        };

        public EssenceType EssenceType;
        public short Cost;
        public byte MaxClaims;

        public bool Equals(EssenceReward other) =>
            EssenceType == other.EssenceType && Cost == other.Cost && MaxClaims == other.MaxClaims;

        public override bool Equals(object obj) => obj is EssenceReward other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(EssenceType, Cost, MaxClaims);

        public static bool operator ==(EssenceReward a, EssenceReward b) => a.Equals(b);

        public static bool operator !=(EssenceReward a, EssenceReward b) => !a.Equals(b);
    }
}
