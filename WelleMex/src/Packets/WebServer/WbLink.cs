/*
 * Links credentials to an account: email and password go out in String16 form, then the access
 * token in String8 form, and Read must take them in that same order.
 */
using System;
using JalbeVia.Tools;

namespace WelleMex.Packets.WebServer
{
    public class WbLink : WbPacket
    {
        public string Email;
        public string Password;
        public string AccessToken;

        public override WbPacketType Type
        {
            get { return WbPacketType.Link; }
        }

        public override void Write(ByteWriter w)
        {
            w.WriteString16(Email);
            w.WriteString16(Password);
            w.WriteString8(AccessToken);
        }

        public override void Read(ByteReader r)
        {
            Email = r.ReadString16();
            Password = r.ReadString16();
            AccessToken = r.ReadString8();
        }
    }
}
