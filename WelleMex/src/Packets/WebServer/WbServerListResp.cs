/*
 * Returns servers as a four-byte count followed by each ServerInfo writing itself; Read rebuilds
 * them in the same order through ServerInfo's reader constructor.
 */
using System;
using System.Collections.Generic;
using WelleMex.Structures;
using JalbeVia.Tools;

namespace WelleMex.Packets.WebServer
{
    public class WbServerListResp : WbPacket
    {
        public ServerInfo[] Servers;

        public override WbPacketType Type
        {
            get { return WbPacketType.ServerListResp; }
        }

        public override void Write(ByteWriter w)
        {
            w.Write(Servers.Length);
            for (int i = 0; i < Servers.Length; i++)
                Servers[i].Write(w);
        }

        public override void Read(ByteReader r)
        {
            // Entries collect in a list and become the Servers array once all are read.
            int count = r.ReadInt32();
            var servers = new List<ServerInfo>();
            for (int i = 0; i < count; i++)
                servers.Add(new ServerInfo(r));
            Servers = servers.ToArray();
        }
    }
}
