/*
 * Answers a recovery request with a success flag and a String8 value; both fields are always
 * present, whatever the flag says.
 */
using System;
using JalbeVia.Tools;

namespace WelleMex.Packets.WebServer
{
    public class WbForgotResp : WbPacket
    {
        public bool Success;
        public string Value;

        public override WbPacketType Type
        {
            get { return WbPacketType.ForgotResp; }
        }

        public override void Write(ByteWriter w)
        {
            w.Write(Success);
            w.WriteString8(Value);
        }

        public override void Read(ByteReader r)
        {
            Success = r.ReadBool();
            Value = r.ReadString8();
        }
    }
}
