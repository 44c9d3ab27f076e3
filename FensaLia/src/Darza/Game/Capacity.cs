/*
 * Set once when the class first initializes, so toggling Fast_Graphics later leaves them
 * unchanged: 20 each when fast, else 300, 100 and 100.
 */
using FensaLia.Graphics;

namespace FensaLia.Darza.Game
{
    public static class Capacity
    {
        public static int Hit_Effects = GameRenderer.Fast_Graphics ? 20 : 300;
        public static int Damage_Text = GameRenderer.Fast_Graphics ? 20 : 100;
        public static int Splash_Effects = GameRenderer.Fast_Graphics ? 20 : 100;
    }
}
