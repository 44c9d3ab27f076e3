namespace JalbeVia.Data.Containers
{
    /// <summary>
    /// Loot bag kinds, the values of LootBagData.BagType and ItemData.BagType (the bag an item
    /// drops in), from the plainest bag up.
    /// </summary>
    public static class BagType
    {
        public const byte Normal = 0;
        public const byte Soulbound = 1;
        public const byte Valuable = 2;
        public const byte Rare = 3;
        public const byte Unique = 4;
        public const byte Gold = 5;
        public const byte Relic = 6;
    }
}
