using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Networking.Packets.Clients
{
    /// <summary>
    /// Trade request packet that reads and writes a single int object id, so the same layout works
    /// in either direction.
    /// </summary>
    public class TradeRequestPacket : Packet
    {
        public int objId;

        public override PacketType Type { get { return PacketType.TRADEREQ; } }

        public override void Read(PacketReader r)
        {
            objId = r.ReadInt32();
        }

        public override void Write(PacketWriter w)
        {
            w.Write(objId);
        }
    }
}
