/*
 * Byte-backed effect kinds, numbered zero to four in declaration order.
 */
namespace FensaLia.Main.Src.CustomNodes
{
    public enum GameEffect : byte
    {
        AreaHeal,
        Heal,
        Shake,
        Tether,
        HealOther,
    }
}
