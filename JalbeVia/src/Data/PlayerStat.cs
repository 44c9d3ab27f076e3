namespace JalbeVia.Data
{
    /// <summary>
    /// Values are implicit from 0, so reordering changes any stored or sent numbers.
    /// </summary>
    public enum PlayerStat
    {
        Speed,
        Dexterity,
        Attack,
        Vitality,
        Wisdom,
        Armor,
        Health,
        Mana,

        /// <summary>
        /// The fame totals and the guardian health bonus are values of their own, after the eight
        /// stats.
        /// </summary>
        CurrentFame = 8,
        TotalFame = 9,
        Guardian = 10,

        // Other names for the stats above, as the client code writes them.
        Hp = Health,
        HealthPoints = Health,
        HealthMax = Health,
        MaxHP = Health,
        MaxHealth = Health,
        MaximumHealth = Health,
        HealthPotions = Health,
        Mp = Mana,
        ManaPoints = Mana,
        ManaMax = Mana,
        MaxMP = Mana,
        MaxMana = Mana,
        MaximumMana = Mana,
        ManaPotions = Mana,
        Defence = Armor
    }
}
