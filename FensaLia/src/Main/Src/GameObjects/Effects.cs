/*
 * Byte-backed effects with fixed, gapped numeric values; casting a byte not listed here gives an
 * unnamed value rather than an error.
 */
namespace FensaLia.Main.Src.GameObjects
{
    public enum Effects : byte
    {
        Shielded = 1,
        Fury = 29,
        Healing = 30,
        Empowered = 31,
        Invisible = 32,
        Invulnerable = 33,
        Paralyzed = 35,
        Slowed = 36,
        Armored = 42,
        Weak = 43,
        Quiet = 44,
        Frost = 54,
        Confused = 68,
        Bleeding = 69,
        ArmorBroken = 74
    }
}
