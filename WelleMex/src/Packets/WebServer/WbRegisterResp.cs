/*
 * Answers registration with a success flag and a String8 value, both always written regardless of
 * the flag.
 */
using System;
using JalbeVia.Tools;

namespace WelleMex.Packets.WebServer
{
    public class WbRegisterResp : WbPacket
    {
        public bool Success;
        public string Value;

        public override WbPacketType Type
        {
            get { return WbPacketType.RegisterResp; }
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
