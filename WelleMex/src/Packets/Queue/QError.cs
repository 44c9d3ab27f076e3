/*
 * Queue packet carrying an error message as a single String8.
 */
using System;
using System.Collections.Generic;
using JalbeVia.Networking;
using JalbeVia.Tools;

namespace WelleMex.Packets.Queue
{
    public class QError : QPacket
    {
        public string Message;

        public override QPacketType Type { get { return QPacketType.Error; } }

        public override void Write(ByteWriter w)
        {
            w.WriteString8(Message);
        }

        public override void Read(ByteReader r)
        {
            Message = r.ReadString8();
        }


    }
}
