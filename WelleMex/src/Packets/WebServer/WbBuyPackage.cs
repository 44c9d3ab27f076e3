/*
 * Requests a package purchase by id, with an access token; Write and Read both put the id first.
 */
using JalbeVia.Data;
using JalbeVia.Tools;
using System;

namespace WelleMex.Packets.WebServer
{
    public class WbBuyPackage : WbPacket
    {
        public int PackageId;
        public string AccessToken;

        public override WbPacketType Type
        {
            get { return WbPacketType.BuyPackage; }
        }

        public override void Read(ByteReader r)
        {
            PackageId = r.ReadInt32();
            // The token uses the String16 form here, so both ends must use that variant.
            AccessToken = r.ReadString16();
        }

        public override void Write(ByteWriter w)
        {
            w.Write(PackageId);
            w.WriteString16(AccessToken);
        }
    }
}
