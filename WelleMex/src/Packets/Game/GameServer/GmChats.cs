/*
 * Sends a batch of chat entries as a varint count followed by each entry's color, owner id, text
 * and icon. Read rebuilds the array in the same order, and Write needs Chats to be non-null.
 */
using System.Collections.Generic;
using System.IO;
using JalbeVia.Structures;
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmChats : GmPacket
    {
        public override GmPacketType Type { get { return GmPacketType.Chats; } }

        public ChatItem[] Chats;

        public override void Write(ByteWriter w)
        {
            // The count prefix is what lets Read know how many entries follow. Zero is allowed and
            // yields an empty array.
            w.WriteVarint(Chats.Length);
            foreach (ChatItem item in Chats)
            {
                GameColor color = item.Color;
                color.Write(w);
                w.WriteVarint(item.OwnerId);
                w.WriteString8(item.Text);
                w.WriteString8(item.Icon);
            }
        }

        public override void Read(ByteReader r)
        {
            int count = r.ReadVarint();
            // A negative count can only come from malformed input, so it is rejected before any
            // entry is read.
            if (count < 0)
                throw new InvalidDataException("Invalid chat count.");
            List<ChatItem> chats = new List<ChatItem>();
            for (int i = 0; i < count; i++)
            {
                chats.Add(new ChatItem
                {
                    Color = GameColor.ReadColor(r),
                    OwnerId = r.ReadVarint(),
                    Text = r.ReadString8(),
                    Icon = r.ReadString8()
                });
            }
            Chats = chats.ToArray();
        }
    }
}
