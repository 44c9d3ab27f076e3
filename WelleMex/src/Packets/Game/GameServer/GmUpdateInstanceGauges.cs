/*
 * Sends the current instance gauges as a one-byte count followed by each gauge's own encoding.
 * Read builds a fresh InstanceGauge for every slot.
 */
using System;
using JalbeVia.Structures;
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmUpdateInstanceGauges : GmPacket
    {
        public InstanceGauge[] InstanceGauges;

        public override GmPacketType Type => GmPacketType.UpdateInstanceGauges;

        public override void Write(ByteWriter w)
        {
            // Since the count is a single byte, at most 255 gauges can be sent, and Read allocates
            // exactly that many.
            w.Write((byte) InstanceGauges.Length);
            foreach (InstanceGauge gauge in InstanceGauges)
            {
                gauge.Write(w);
            }
        }

        public override void Read(ByteReader r)
        {
            byte gaugeCount = r.ReadByte();
            InstanceGauges = new InstanceGauge[gaugeCount];
            for (int i = 0; i < gaugeCount; i++)
            {
                InstanceGauge gauge = new InstanceGauge();
                gauge.Read(r);
                InstanceGauges[i] = gauge;
            }
        }
    }
}
