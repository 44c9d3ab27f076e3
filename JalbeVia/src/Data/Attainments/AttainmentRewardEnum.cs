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
        ClassUnlock,

        // Other names for the kinds above, as the client code writes them.
        EXP = Experience,
        VaultDividerUnlock = VaultSlot,
        CharacterDividerUnlock = CharSlot,
        CharacterSkin = ClassUnlock
    }
}
