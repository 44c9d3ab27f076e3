/*
 * Asks to verify a Steam order, carrying the access token as String16 followed by the order id as
 * a signed 64-bit value.
 */
using System;
using JalbeVia.Tools;

namespace WelleMex.Packets.WebServer
{
    public class WbPurchaseVerifySteam : WbPacket
    {
        public string AccessToken;
        public long OrderId;

        public override WbPacketType Type
        {
            get { return WbPacketType.PurchaseVerifySteam; }
        }

        public override void Read(ByteReader r)
        {
            AccessToken = r.ReadString16();
            OrderId = r.ReadInt64();
        }

        public override void Write(ByteWriter w)
        {
            w.WriteString16(AccessToken);
            w.Write(OrderId);
        }
    }
}
