/*
 * Acknowledges a package purchase with a single success flag, which is the packet's whole body.
 */
using JalbeVia.Data;
using JalbeVia.Tools;
using System;

namespace WelleMex.Packets.WebServer
{
    public class WbBuyPackageAck : WbPacket
    {
        public bool Success;

        public override WbPacketType Type
        {
            get { return WbPacketType.BuyPackageAck; }
        }

        public override void Read(ByteReader r)
        {
            Success = r.ReadBool();
        }

        public override void Write(ByteWriter w)
        {
            w.Write(Success);
        }
    }
}
