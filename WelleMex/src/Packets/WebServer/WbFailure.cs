/*
 * Reports a failure as a single String8 message, the only field written after the packet id.
 */
using System;
using JalbeVia.Tools;

namespace WelleMex.Packets.WebServer
{
    public class WbFailure : WbPacket
    {
        public string Message;

        public override WbPacketType Type
        {
            get { return WbPacketType.Failure; }
        }

        public override void Write(ByteWriter w)
        {
            w.WriteString8(Message);
        }

        public override void Read(ByteReader r)
        {
            Message = r.ReadString8();
        }
    }
}
