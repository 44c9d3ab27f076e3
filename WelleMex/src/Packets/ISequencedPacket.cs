/*
 * Lets a packet expose a sequence id through one method, GetSequenceId.
 */
#nullable disable
namespace WelleMex.Packets
{
    public interface ISequencedPacket
    {
        int GetSequenceId();
    }
}
