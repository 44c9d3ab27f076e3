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
        CharacterUnlocks,
        /// <summary>
        /// Currencies with no balance of their own here: prices in real money, coins, spirit,
        /// bones and the name-change token.
        /// </summary>
        RealMoney = 6,
        Coins = 7,
        Spirit = 8,
        Bone = 9,
        Goosfraba = 10,

        // Other names for the unlock currencies, as the client code writes them.
        VaultUnlock = VaultUnlocks,
        Vault_Unlock = VaultUnlocks,
        VaultSlot = VaultUnlocks,
        CharacterUnlock = CharacterUnlocks,
        Character_Unlock = CharacterUnlocks,
        CharSlot = CharacterUnlocks
    }
}
