/*
 * Returns a re-verification result as a success flag followed by a String8 response, which is
 * written whether or not the flag is set.
 */
using System;
using JalbeVia.Tools;

namespace WelleMex.Packets.WebServer
{
    public class WbReverifyResp : WbPacket
    {
        public bool Success;
        public string Response = "";

        public override WbPacketType Type
        {
            get { return WbPacketType.ReverifyResp; }
        }

        public override void Write(ByteWriter w)
        {
            w.Write(Success);
            w.WriteString8(Response);
        }

        public override void Read(ByteReader r)
        {
            Success = r.ReadBool();
            Response = r.ReadString8();
        }
    }
}
