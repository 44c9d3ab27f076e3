/*
 * Returns a link result; the String8 error follows the flag only on failure, and on success Read
 * leaves Error untouched.
 */
using System;
using JalbeVia.Tools;

namespace WelleMex.Packets.WebServer
{
    public class WbLinkResp : WbPacket
    {
        public bool Success;
        public string Error;

        public override WbPacketType Type
        {
            get { return WbPacketType.LinkResp; }
        }

        public override void Write(ByteWriter w)
        {
            w.Write(Success);
            if (!Success)
                w.WriteString8(Error);
        }

        public override void Read(ByteReader r)
        {
            Success = r.ReadBool();
            if (!Success)
                Error = r.ReadString8();
        }
    }
}
