/*
 * Answers a title change with an Error string. The chosen TitleType follows only on success.
 */
using System;
using JalbeVia.Structures;
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmSetTitleAck : GmPacket
    {
        public string Error;
        public bool Success => String.IsNullOrEmpty(Error);

        public short TitleType;
        public override GmPacketType Type => GmPacketType.SetTitleAck;

        public override void Write(ByteWriter w)
        {
            w.WriteString8(Error);
            if (Success) w.Write(TitleType);
        }

        public override void Read(ByteReader r)
        {
            Error = r.ReadString8();
            // Success is checked after Error is read. A non-empty error means no TitleType bytes
            // follow, and TitleType keeps its previous value.
            if (Success) TitleType = r.ReadInt16();
        }
    }
}
