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
        Founder,
        /// <summary>
        /// Client-side rank the menu resets to on logout; not a rank the server sends.
        /// </summary>
        Emperor,

        /// <summary>
        /// The lowest rank, with none below it: another name for Recruit.
        /// </summary>
        Guest = Recruit
    }
}
