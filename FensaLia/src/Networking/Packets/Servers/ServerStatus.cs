/*
 * Byte-backed server load level: Normal is zero, Crowded is one, Full is two.
 */
namespace FensaLia.Networking.Packets.Servers
{
    public enum ServerStatus : byte
    {
        Normal,
        Crowded,
        Full
    }
}
