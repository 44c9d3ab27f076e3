/*
 * Has no body, so GetData yields a four-byte length prefix holding 1, followed only by the id
 * byte.
 */
using System;
using JalbeVia.Tools;

namespace WelleMex.Packets.WebServer
{
    public class WbCrashReportResponse : WbPacket
    {
        public override WbPacketType Type
        {
            get { return WbPacketType.CrashReportResponse; }
        }

        public override void Read(ByteReader r)
        {
        }

        public override void Write(ByteWriter w)
        {
        }
    }
}
