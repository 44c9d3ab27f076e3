/*
 * Submits a crash report as two String16 strings, the explanation first and then the exception
 * text, read back in the same order.
 */
using System;
using JalbeVia.Tools;

namespace WelleMex.Packets.WebServer
{
    public class WbCrashReport : WbPacket
    {
        public string Explanation { get; set; }
        public string Exception { get; set; }

        public override WbPacketType Type
        {
            get { return WbPacketType.CrashReport; }
        }

        public override void Read(ByteReader r)
        {
            Explanation = r.ReadString16();
            Exception = r.ReadString16();
        }

        public override void Write(ByteWriter w)
        {
            w.WriteString16(Explanation);
            w.WriteString16(Exception);
        }
    }
}
