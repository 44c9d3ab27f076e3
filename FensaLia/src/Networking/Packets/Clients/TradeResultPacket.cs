using FensaLia.Networking.Packets.Utils;
using FensaLia.Main.Src.Menus;

namespace FensaLia.Networking.Packets.Clients
{
    /// <summary>
    /// Trade result packet that puts the TradeStatus on the wire as one byte and casts it back on
    /// read, so status values must fit in a byte.
    /// </summary>
    public class TradeResultPacket : Packet
    {
        public TradeStatus status;

        public override PacketType Type { get { return PacketType.TRADERES; } }

        public override void Read(PacketReader r)
        {
            status = (TradeStatus)r.ReadByte();
        }

        public override void Write(PacketWriter w)
        {
            w.Write((byte)status);
        }
    }
}
