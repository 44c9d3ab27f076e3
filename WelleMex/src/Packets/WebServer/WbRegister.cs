/*
 * Registers an account, optionally with email credentials.
 */
using System;
using JalbeVia.Tools;

namespace WelleMex.Packets.WebServer
{
    public class WbRegister : WbPacket
    {
        public bool HasEmail;
        public string Email, Password;

        public override WbPacketType Type
        {
            get { return WbPacketType.Register; }
        }

        public override void Write(ByteWriter w)
        {
            w.Write(HasEmail);
            // Email and password follow only when HasEmail is set; otherwise the body is the flag
            // alone, and Read leaves both strings null on a new packet.
            if (HasEmail)
            {
                w.WriteString16(Email);
                w.WriteString16(Password);
            }
        }

        public override void Read(ByteReader r)
        {
            HasEmail = r.ReadBool();
            if (HasEmail)
            {
                Email = r.ReadString16();
                Password = r.ReadString16();
            }
        }
    }
}
