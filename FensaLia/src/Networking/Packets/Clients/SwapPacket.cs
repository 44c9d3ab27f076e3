using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    /// <summary>
    /// Swap request whose Write interleaves the fields as cont1, slot1, cont2, slot2 rather than in
    /// declaration order, so each container id is followed by its slot.
    /// </summary>
    public class SwapPacket : Packet
    {
        public int cont1;
        public int cont2;
        public byte slot1;
        public byte slot2;

        public override PacketType Type { get { return PacketType.SWAP; } }

        public override void Write(PacketWriter w)
        {
            w.Write(cont1);
            w.Write(slot1);
            w.Write(cont2);
            w.Write(slot2);
        }
    }
}
