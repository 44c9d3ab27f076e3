using System.Collections.Generic;
using FensaLia.Main.Engine.Textures;
using Microsoft.Xna.Framework;

namespace FensaLia.Main.Engine.Nodes
{
    /// <summary>
    /// The geometry of tile blending over the 3x3 grid of TileDirection: the side facing each
    /// direction from the neighbour there, and the step to that neighbour.
    /// </summary>
    public static class BlendedTile
    {
        /// <summary>
        /// TopLeft faces BotRight, MidLeft faces MidRight, and MidCenter itself.
        /// </summary>
        public static readonly Dictionary<TileDirection, TileDirection> opposites = new Dictionary<TileDirection, TileDirection>
        {
            { TileDirection.TopLeft, TileDirection.BotRight },
            { TileDirection.TopCenter, TileDirection.BotCenter },
            { TileDirection.TopRight, TileDirection.BotLeft },
            { TileDirection.MidLeft, TileDirection.MidRight },
            { TileDirection.MidCenter, TileDirection.MidCenter },
            { TileDirection.MidRight, TileDirection.MidLeft },
            { TileDirection.BotLeft, TileDirection.TopRight },
            { TileDirection.BotCenter, TileDirection.TopCenter },
            { TileDirection.BotRight, TileDirection.TopLeft }
        };

        /// <summary>
        /// The step, in tiles on screen (Y down), to the neighbour in that direction: TopLeft
        /// gives (-1, -1), BotCenter (0, 1).
        /// </summary>
        public static Vector2 directionVector(TileDirection direction)
        {
            int d = (int)direction;
            return new Vector2(d % 3 - 1, d / 3 - 1);
        }
    }
}
