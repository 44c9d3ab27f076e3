/*
 * Starts a Steam purchase: the Steam id in String8 form, the access token in String16 form, then
 * the product id as an unsigned 64-bit value, all read back in that order.
 */
using System;
using JalbeVia.Tools;

namespace WelleMex.Packets.WebServer
{
    public class WbPurchaseSteam : WbPacket
    {
        public string SteamId;
        public string AccessToken;
        public ulong ProductId;

        public override WbPacketType Type
        {
            get { return WbPacketType.PurchaseSteam; }
        }

        public override void Read(ByteReader r)
        {
            SteamId = r.ReadString8();
            AccessToken = r.ReadString16();
            ProductId = r.ReadUInt64();
        }

        public override void Write(ByteWriter w)
        {
            w.WriteString8(SteamId);
            w.WriteString16(AccessToken);
            w.Write(ProductId);
        }
    }
}
