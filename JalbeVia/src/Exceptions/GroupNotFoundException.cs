using System;

namespace JalbeVia.Exceptions
{
    /// <summary>
    /// Thrown when game data names an object group that is not loaded.
    /// </summary>
    public class GroupNotFoundException : Exception
    {
        public string Name { get; }

        public GroupNotFoundException(string name) : base($"Group '{name}' not found.")
        {
            Name = name;
        }
    }
}
