/*
 * Handler signature that takes a Packet and returns a bool.
 */
namespace FensaLia.Networking.Packets.Utils
{
    public delegate bool HandlePacket(Packet packet);
}
