/*
 * Queue packet that joins with a token, written and read as one String8.
 */
using System;
using System.Collections.Generic;
using JalbeVia.Networking;
using JalbeVia.Tools;

namespace WelleMex.Packets.Queue
{
    public class QJoin : QPacket
    {
        public string QueueToken { get; set; }

        public override QPacketType Type { get { return QPacketType.Join; } }

        public override void Write(ByteWriter w)
        {
            w.WriteString8(QueueToken);
        }

        public override void Read(ByteReader r)
        {
            QueueToken = r.ReadString8();
        }


    }
}
