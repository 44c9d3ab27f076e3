/*
 * Byte-backed flag where zero means NoUpdate and one means Update.
 */
namespace FensaLia.Networking.Packets.Servers
{
    public enum UpdateStatus : byte
    {
        NoUpdate,
        Update,
    }
}
