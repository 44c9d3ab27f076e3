namespace FensaLia.Data;

/// <summary>
/// Square to LootBoost take 0 to 5; the rest are explicit with gaps, and 102 and 117 are declared
/// before 96 and 112.
/// </summary>
public enum Particle
{
    Square,
    Skull,
    Dollar,
    Heart,
    Chain,
    LootBoost,
    CoinToss = 8,
    Hell = 12,
    Puzzle = 15,
    Blessed = 24,
    Beam = 27,
    Triangle = 28,
    Soulbound = 29,
    Circle = 31,
    Bubbles = 32,
    Healing = 42,
    Enraged = 45,
    Exp = 64,
    Dust = 74,
    Shiny1 = 80,
    CupidHearts = 84,
    CupidHeartsBig = 102,
    CupidHeartsSmall = 117,
    Shiny2 = 96,
    Shiny3 = 112
}
