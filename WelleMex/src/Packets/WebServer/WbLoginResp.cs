/*
 * Returns a login result: the flag and a String8 value always travel, while the username and
 * email-verified flag follow only on success.
 */
using System;
using JalbeVia.Tools;

namespace WelleMex.Packets.WebServer
{
    public class WbLoginResp : WbPacket
    {
        public bool Success;
        public string Value;
        public string Username;
        public bool EmailVerified;

        public override WbPacketType Type
        {
            get { return WbPacketType.LoginResp; }
        }

        public override void Write(ByteWriter w)
        {
            w.Write(Success);
            w.WriteString8(Value);
            if (Success)
            {
                w.WriteString8(Username);
                w.Write(EmailVerified);
            }
        }

        public override void Read(ByteReader r)
        {
            Success = r.ReadBool();
            Value = r.ReadString8();
            // Read tests the flag it has just read, so a failure response leaves Username and
            // EmailVerified at their previous values.
            if (Success)
            {
                Username = r.ReadString8();
                EmailVerified = r.ReadBool();
            }
        }
    }
}
