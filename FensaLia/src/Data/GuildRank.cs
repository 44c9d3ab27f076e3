/*
 * Byte-backed guild ranks, numbered from Initiate at 0 up to Founder at 4.
 */
namespace FensaLia.Data
{
    public enum GuildRank : byte
    {
        Initiate,
        Member,
        Officer,
        Leader,
        Founder
    }
}
