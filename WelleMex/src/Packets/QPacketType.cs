/*
 * Five packet kinds, with Unknown as the default value 0.
 */
#nullable disable
namespace WelleMex.Packets
{
    public enum QPacketType
    {
        Unknown,
        Hello,
        Position,
        Join,
        Error
    }
}
