/*
 * Acknowledges an Apple purchase check; Write and Read are empty, so the packet consists of its id
 * only.
 */
using System;
using JalbeVia.Tools;

namespace WelleMex.Packets.WebServer
{
    public class WbVerifyApplePurchaseAck : WbPacket
    {
        public override WbPacketType Type
        {
            get { return WbPacketType.VerifyApplePurchaseAck; }
        }

        public override void Write(ByteWriter w)
        {
        }

        public override void Read(ByteReader r)
        {
        }
    }
}
