/*
 * Sends login credentials as two String16 strings, email before password, with Read consuming them
 * in that order.
 */
using System;
using JalbeVia.Tools;

namespace WelleMex.Packets.WebServer
{
    public class WbLogin : WbPacket
    {
        public string Email;
        public string Password;

        public override WbPacketType Type
        {
            get { return WbPacketType.Login; }
        }

        public override void Write(ByteWriter w)
        {
            w.WriteString16(Email);
            w.WriteString16(Password);
        }

        public override void Read(ByteReader r)
        {
            Email = r.ReadString16();
            Password = r.ReadString16();
        }
    }
}
