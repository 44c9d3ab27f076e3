namespace JalbeVia.Data.Attainments
{
    /// <summary>
    /// Implicit values from 0; reordering changes the numeric reward kinds.
    /// </summary>
    public enum AttainmentRewardEnum
    {
        Score,
        Experience,
        Gold,
        Item,
        VaultSlot,
        CharSlot,
        ClassUnlock
    }
}
