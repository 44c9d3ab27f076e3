using System;

namespace JalbeVia.Exceptions
{
    /// <summary>
    /// Thrown when game data names a character class that is not loaded.
    /// </summary>
    public class ClassNotFoundException : Exception
    {
        public string Name { get; }

        public ClassNotFoundException(string name) : base($"Class '{name}' not found.")
        {
            Name = name;
        }
    }
}
