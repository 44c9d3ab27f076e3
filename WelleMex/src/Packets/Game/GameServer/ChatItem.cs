/*
 * Groups a chat line's color, owner id, text and icon into one struct that is copied by value.
 */
#nullable disable
using JalbeVia.Structures;

namespace WelleMex.Packets.Game.GameServer
{
    public struct ChatItem
    {
        public GameColor Color;
        public int OwnerId;
        public string Text;
        public string Icon;
    }
}
