/*
 * Asks for account recovery by email, sent as one String16 string and read back the same way.
 */
using System;
using JalbeVia.Tools;

namespace WelleMex.Packets.WebServer
{
    public class WbForgot : WbPacket
    {
        public string Email;

        public override WbPacketType Type
        {
            get { return WbPacketType.Forgot; }
        }

        public override void Write(ByteWriter w)
        {
            w.WriteString16(Email);
        }

        public override void Read(ByteReader r)
        {
            Email = r.ReadString16();
        }
    }
}
