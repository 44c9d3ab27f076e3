namespace JalbeVia.Structures
{
    /// <summary>
    /// Implicit values from 0; reordering changes any stored numbers.
    /// </summary>
    public enum Currency
    {
        Gold,
        Glory,
        Platinum,
        Score,
        VaultUnlocks,
        CharacterUnlocks
    }
}
