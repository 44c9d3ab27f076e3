/*
 * Asks to verify an Apple purchase by sending the access token and then the receipt data, both as
 * String16 strings.
 */
using System;
using JalbeVia.Tools;

namespace WelleMex.Packets.WebServer
{
    public class WbVerifyApplePurchase : WbPacket
    {
        public string AccessToken;
        public string ReceiptData;

        public override WbPacketType Type
        {
            get { return WbPacketType.VerifyApplePurchase; }
        }

        public override void Write(ByteWriter w)
        {
            w.WriteString16(AccessToken);
            w.WriteString16(ReceiptData);
        }

        public override void Read(ByteReader r)
        {
            AccessToken = r.ReadString16();
            ReceiptData = r.ReadString16();
        }
    }
}
