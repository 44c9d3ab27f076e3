/*
 * Holds one shared XNA Color, Green, with its red and blue channels at zero.
 */
using Microsoft.Xna;
using Microsoft.Xna.Framework;

namespace FensaLia.Data
{
    public class GameColor
    {
        public static Color Green = new Color(0f, 0.9f, .0f);
    }
}
