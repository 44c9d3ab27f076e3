using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    /// <summary>
    /// Trade state packet built around a fixed offer of eight slots.
    /// </summary>
    public class TradeChangedPacket : Packet
    {
        public bool accepted;
        public bool[] offer;

        public override PacketType Type { get { return PacketType.TRADECHANGED; } }

        /// <summary>
        /// Reads the accepted flag first, then exactly eight bools.
        /// </summary>
        public override void Read(PacketReader r)
        {
            accepted = r.ReadBoolean();
            offer = new bool[8];
            for (int i = 0; i < offer.Length; i++)
                offer[i] = r.ReadBoolean();
        }

        /// <summary>
        /// Writes only the offer flags, not accepted, so offer must be set, and its length decides
        /// how many flags are written.
        /// </summary>
        public override void Write(PacketWriter w)
        {
            for (int i = 0; i < offer.Length; i++)
                w.Write(offer[i]);
        }
    }
}
