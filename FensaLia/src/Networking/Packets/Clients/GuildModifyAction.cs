/*
 * Byte-backed guild action; UNKNOWN is zero, so a default value reads as UNKNOWN.
 */
namespace FensaLia.Networking.Packets.Clients
{
    public enum GuildModifyAction : byte
    {
        UNKNOWN,
        PROMOTE,
        DEMOTE,
        KICK
    }
}
