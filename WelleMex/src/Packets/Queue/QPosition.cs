/*
 * Queue packet reporting a place in the queue as a varint.
 */
using System;
using System.Collections.Generic;
using JalbeVia.Networking;
using JalbeVia.Tools;

namespace WelleMex.Packets.Queue
{
    public class QPosition : QPacket
    {
        public int Position;

        public override QPacketType Type { get { return QPacketType.Position; } }
        
        public override void Write(ByteWriter w)
        {
            w.WriteVarint(Position);
        }

        public override void Read(ByteReader r)
        {
            Position = r.ReadVarint();
        }
    }
}
