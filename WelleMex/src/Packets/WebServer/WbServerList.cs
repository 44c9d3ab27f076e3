/*
 * Requests the server list; the id alone says what is wanted, so Write and Read handle no body.
 */
using System;
using JalbeVia.Tools;

namespace WelleMex.Packets.WebServer
{
    public class WbServerList : WbPacket
    {
        public override WbPacketType Type
        {
            get { return WbPacketType.ServerList; }
        }

        public override void Write(ByteWriter w)
        {
        }

        public override void Read(ByteReader r)
        {
        }
    }
}
