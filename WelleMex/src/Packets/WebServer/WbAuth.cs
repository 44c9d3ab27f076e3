/*
 * Sends an access token as the whole body of an Auth packet, using the String8 form on both sides.
 */
using System;
using JalbeVia.Tools;

namespace WelleMex.Packets.WebServer
{
    public class WbAuth : WbPacket
    {
        public string AccessToken;

        public override WbPacketType Type
        {
            get { return WbPacketType.Auth; }
        }

        public override void Write(ByteWriter w)
        {
            w.WriteString8(AccessToken);
        }

        public override void Read(ByteReader r)
        {
            AccessToken = r.ReadString8();
        }
    }
}
