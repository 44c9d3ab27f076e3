/*
 * Lists instance gauges to remove by name. The count goes first as a single byte, followed by each
 * name as a String8.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmRemoveInstanceGauges : GmPacket
    {
        public string[] Names;

        public override GmPacketType Type => GmPacketType.RemoveInstanceGauges;

        public override void Write(ByteWriter w)
        {
            // Because the count is one byte, a packet carries at most 255 names, and Read
            // allocates exactly that many slots.
            w.Write((byte) Names.Length);
            foreach (string name in Names)
            {
                w.WriteString8(name);
            }
        }

        public override void Read(ByteReader r)
        {
            byte nameCount = r.ReadByte();
            Names = new string[nameCount];
            for (int i = 0; i < nameCount; i++)
            {
                Names[i] = r.ReadString8();
            }
        }
    }
}
