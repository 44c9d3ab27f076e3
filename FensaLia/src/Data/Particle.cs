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
    Shiny3 = 112,

    // Cells the effects read that had no name here; they take free cells of the 16-wide sheet,
    // the animation frames in runs of consecutive cells as their effects step through them.
    Sparkle1 = 6,
    Sparkle2 = 7,
    Shadow = 9,
    LargeShadow1 = 10,
    LargeShadow2 = 11,
    HellB = 13,
    HellC = 14,
    /// <summary>
    /// First of the nine puzzle frames (15 to 23); the puzzle particle itself is the first frame.
    /// </summary>
    Puzzle0 = 15,
    BlessedStar = 25,
    BlessedStar2 = 26,
    Star = 30,
    EnragedFrame2 = 46,
    /// <summary>
    /// Bubble frames 1 to 14 take cells 48 to 61.
    /// </summary>
    BubbleFrame1 = 48,
    BubbleFrame14 = 61,
    /// <summary>
    /// First of the six Himmahome frames (65 to 70).
    /// </summary>
    Himmahome0 = 65,
    OvalHaze = 75,
    FullHaze = 76,
    ThreeQHaze = 77,
    HalfHaze = 78,
    /// <summary>
    /// First of the eight large Cupid quiver frames (85 to 92).
    /// </summary>
    CupidQuiver0 = 85,
    /// <summary>
    /// First of the eight small Cupid quiver frames (103 to 110).
    /// </summary>
    CupidQuiver8 = 103,
    /// <summary>
    /// First of the fourteen sleeping Z frames (128 to 141).
    /// </summary>
    Zs = 128
}
