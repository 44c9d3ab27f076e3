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
        Enraged,

        // Names the client's effect switch uses for the effects above; aliases, not new effects.
        BombEffect = Bomb,
        TeleportLines = Tether,
        CoinToss = Coin,
        AreaOfEffectWarning = AOEWarning,
        SoulArchery = SAO,
        GemBreak = GemConsume
    }
}
