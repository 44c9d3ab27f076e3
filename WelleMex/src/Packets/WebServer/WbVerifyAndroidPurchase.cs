/*
 * Asks to verify an Android purchase: the access token as String16, the product id as String8,
 * then the purchase token as String16, with Read taking the same three in the same order.
 */
using System;
using JalbeVia.Tools;

namespace WelleMex.Packets.WebServer
{
    public class WbVerifyAndroidPurchase : WbPacket
    {
        public string AccessToken;
        public string ProductId;
        public string PurchaseToken;

        public override WbPacketType Type
        {
            get { return WbPacketType.VerifyAndroidPurchase; }
        }

        public override void Write(ByteWriter w)
        {
            w.WriteString16(AccessToken);
            w.WriteString8(ProductId);
            w.WriteString16(PurchaseToken);
        }

        public override void Read(ByteReader r)
        {
            AccessToken = r.ReadString16();
            ProductId = r.ReadString8();
            PurchaseToken = r.ReadString16();
        }
    }
}
