using System;

namespace JalbeVia.Exceptions
{
    /// <summary>
    /// Thrown when game data names an item that is not loaded.
    /// </summary>
    public class ItemNotFoundException : Exception
    {
        public string Name { get; }

        public ItemNotFoundException(string name) : base($"Item '{name}' not found.")
        {
            Name = name;
        }
    }
}
