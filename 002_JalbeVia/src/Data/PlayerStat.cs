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
        Mana
    }
}
