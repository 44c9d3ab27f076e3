/*
 * Byte-backed rank enum, from PLAYER at 0 rising by one to OWNER at 4.
 */
namespace FensaLia.Data
{
    public enum Rank : byte
    {
        PLAYER = 0,
        HERO,
        DEV,
        ADMIN,
        OWNER,
    }
}
