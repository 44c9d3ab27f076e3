/*
 * Reports a purchase outcome as a single success flag, which is the packet's whole body.
 */
using System;
using JalbeVia.Tools;

namespace WelleMex.Packets.WebServer
{
    public class WbPurchaseResp : WbPacket
    {
        public bool Success;

        public override WbPacketType Type
        {
            get { return WbPacketType.PurchaseResp; }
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
