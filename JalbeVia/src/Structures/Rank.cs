namespace JalbeVia.Structures
{
    /// <summary>
    /// Implicit and ascending, so comparisons such as rank &gt;= Admin depend on this order.
    /// </summary>
    public enum Rank
    {
        Player,
        Hero,
        Admin,
        Developer,
        Owner,
        /// <summary>
        /// Staff ranks above Owner; each wears a fixed hat.
        /// </summary>
        Creator,
        Celestial
    }
}
