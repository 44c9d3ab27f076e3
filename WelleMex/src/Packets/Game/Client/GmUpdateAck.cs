/*
 * Holds an UpdateId and a Time, both varints, in that order. Ack is overridden to return true.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.Client
{
    public class GmUpdateAck : GmPacket
    {
        public int UpdateId;
        public int Time;

        public override GmPacketType Type => GmPacketType.UpdateAck;

        public override bool Ack => true;

        public override void Write(ByteWriter w)
        {
            w.WriteVarint(UpdateId);
            w.WriteVarint(Time);
        }

        public override void Read(ByteReader r)
        {
            UpdateId = r.ReadVarint();
            Time = r.ReadVarint();
        }
    }
}
