/*
 * Random weapon shot pitch offset: dRandom.Next(-30, 30) scaled by 0.01, so 25 gives 0.25.
 */
using JalbeVia.Tools;
using FensaLia.Graphics;

namespace FensaLia.Data
{
    public static class Pitches
    {
        public static float WeaponShootPitch()
        {
            return dRandom.Next(-30, 30) * 0.01f;
        }
    }
}
