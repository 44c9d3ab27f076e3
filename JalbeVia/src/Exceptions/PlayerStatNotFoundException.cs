using System;

namespace JalbeVia.Exceptions
{
    /// <summary>
    /// Thrown when game data names a player stat that is not loaded.
    /// </summary>
    public class PlayerStatNotFoundException : Exception
    {
        public string Name { get; }

        public PlayerStatNotFoundException(string name) : base($"Player stat '{name}' not found.")
        {
            Name = name;
        }
    }
}
