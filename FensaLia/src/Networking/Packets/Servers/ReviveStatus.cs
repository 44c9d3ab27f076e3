/*
 * Byte-backed revive result; Success is three, and a default value reads as Invalid.
 */
namespace FensaLia.Networking.Packets.Servers
{
    public enum ReviveStatus : byte
    {
        Invalid,
        NoRoom,
        Error,
        Success,
        GoldError
    }
}
