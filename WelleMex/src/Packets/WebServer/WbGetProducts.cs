/*
 * Requests the product list for one platform.
 */
using System;
using JalbeVia.Tools;

namespace WelleMex.Packets.WebServer
{
    public class WbGetProducts : WbPacket
    {
        public GamePlatform Platform;

        public override WbPacketType Type
        {
            get { return WbPacketType.GetProducts; }
        }

        public override void Read(ByteReader r)
        {
            Platform = (GamePlatform)r.ReadByte();
        }

        public override void Write(ByteWriter w)
        {
            // The platform enum travels as one byte, so only values from 0 to 255 round-trip
            // intact.
            w.Write((byte)Platform);
        }
    }
}
