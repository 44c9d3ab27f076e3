using System;

namespace JalbeVia.Exceptions
{
    /// <summary>
    /// Thrown when game data names a game object that is not loaded.
    /// </summary>
    public class GameObjectNotFoundException : Exception
    {
        public string Name { get; }

        public GameObjectNotFoundException(string name) : base($"Game object '{name}' not found.")
        {
            Name = name;
        }
    }
}
