/*
 * Sends the emote list as a varint count followed by each emote id as a varint. Each id is cast
 * back to short on read.
 */
using System;
using System.Collections.Generic;
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmUpdateEmotes : GmPacket
    {
        public short[] Emotes { get; set; }
        public override GmPacketType Type => GmPacketType.UpdateEmotes;

        public override void Write(ByteWriter w)
        {
            w.WriteVarint((short) Emotes.Length);
            foreach (var emote in Emotes)
            {
                w.WriteVarint(emote);
            }
        }

        public override void Read(ByteReader r)
        {
            int count = r.ReadVarint();
            // A negative count throws OverflowException rather than returning an empty list. This
            // keeps a corrupt length from passing unnoticed.
            if (count < 0) throw new OverflowException();
            List<short> emotes = new List<short>();
            for (int i = 0; i < count; i++)
            {
                emotes.Add((short) r.ReadVarint());
            }
            Emotes = emotes.ToArray();
        }
    }
}
