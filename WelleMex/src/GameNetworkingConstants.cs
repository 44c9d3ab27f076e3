/*
 * Maps the glory a player earned to a short gravestone code and a time value, beside shared
 * version strings and a secret constant.
 */
namespace WelleMex {
    public class GameNetworkingConstants {
        public const string Game_Version = "5.0.0";
        public const string Displayed_Game_Version = "5.1.0";
        public const string Secret = "YOUR_SECRET_HERE";

        /// <summary>
        /// Picks the first bracket whose upper bound is above gloryEarned: 150 glory fails the 20
        /// and 100 checks and lands in the under-500 bracket, so time is 120. The two top brackets
        /// both give time -1.
        /// </summary>
        public static short GravestoneType(int gloryEarned, out float time) {
            if (gloryEarned < 20) {
                time = 30;
                return 2565;
            }
            else if (gloryEarned < 100) {
                time = 90;
                return 2566;
            }
            else if (gloryEarned < 500) {
                time = 120;
                return 2567;
            }
            else if (gloryEarned < 2000) {
                time = 300;
                return 2568;
            }
            else if (gloryEarned < 4000) {
                time = -1;
                return 2569;
            }
            else {
                time = -1;
                return 2570;
            }
        }
    }
}
