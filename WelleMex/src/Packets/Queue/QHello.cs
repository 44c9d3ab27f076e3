/*
 * Queue greeting that names the game server, sent as one String8.
 */
using System;
using System.Collections.Generic;
using JalbeVia.Networking;
using JalbeVia.Tools;

namespace WelleMex.Packets.Queue
{
    public class QHello : QPacket
    {
        public string GameServerName { get; set; }

        public override QPacketType Type { get { return QPacketType.Hello; } }
        
        public override void Write(ByteWriter w)
        {
            w.WriteString8(GameServerName);
        }

        public override void Read(ByteReader r)
        {
            GameServerName = r.ReadString8();
        }


    }
}
