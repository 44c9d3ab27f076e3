using System.Collections.Generic;

namespace JalbeVia.Maps.Dungeon
{
    /// <summary>
    /// One set of enemies a room can be filled with; Types are the object types placed, in
    /// order.
    /// </summary>
    public class EnemyGroup
    {
        public List<short> Types = new List<short>();
    }
}
