namespace WelleMex.Structures
{
    /// <summary>
    /// Blast is 0 and Enraged is 12. An insertion renumbers every later member.
    /// </summary>
    public enum ParticleEffects
    {
        Blast,
        Bomb,
        VoidTiles,
        Tether,
        Coin,
        Blessed,
        Emote,
        SAO,
        Charge,
        AOEWarning,
        GemConsume,
        GemBoof,
        Enraged
    }
}
