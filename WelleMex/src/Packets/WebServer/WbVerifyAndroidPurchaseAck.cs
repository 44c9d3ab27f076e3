/*
 * Acknowledges an Android purchase check with no body, so receiving its id is the whole message.
 */
using System;
using JalbeVia.Tools;

namespace WelleMex.Packets.WebServer
{
    public class WbVerifyAndroidPurchaseAck : WbPacket
    {
        public override WbPacketType Type
        {
            get { return WbPacketType.VerifyAndroidPurchaseAck; }
        }

        public override void Write(ByteWriter w)
        {
        }

        public override void Read(ByteReader r)
        {
        }
    }
}
