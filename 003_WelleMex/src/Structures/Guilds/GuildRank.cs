namespace WelleMex.Structures.Guilds
{
    /// <summary>
    /// Byte-backed. Recruit is 0 and Founder is 4, all within one byte.
    /// </summary>
    public enum GuildRank : byte
    {
        Recruit,
        Member,
        Officer,
        Leader,
        Founder
    }
}
