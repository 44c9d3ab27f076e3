/*
 * Accepts guild rank values 0 through 4 and rejects any higher byte.
 */
namespace WelleMex.Structures.Guilds {
    public static class GuildUtils {

        public static bool GuildRankExists(byte rank) {
            return rank <= 4;
        }
    }
}
