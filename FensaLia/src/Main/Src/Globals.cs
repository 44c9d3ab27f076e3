/*
 * Holds process-wide client state as static fields: the loaded character, server response packets
 * and challenge data. Settings are read and written through GameSettings on every access. Also
 * defines the stat-to-value formulas and the analytics group names.
 */
using System.Collections.Generic;
using System.Linq;
using FensaLia.Main.Engine;
using FensaLia.Data;
using FensaLia.Main.Src.GameObjects;
using FensaLia.Networking;
using FensaLia.Networking.Packets.Clients;
using FensaLia.Networking.Packets.Servers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Main.Src {
    public class Globals {
        public static int loadedChar = -1;
        public static CharacterInfoPacket characters;
        public static string linkedEmail = "";
        public static HelloRespPacket h_resp;

        public static Dictionary<byte, ChallengeData> challengeData;

        /// <summary>
        /// Only this setter and toggleMutePlayer flush GameSettings; the other toggles below only
        /// set the value.
        /// </summary>
        public static bool muted {
            get { return GameSettings.getBool("muted", false); }
            set { GameSettings.setBool("muted", value); GameSettings.Flush(); }
        }

        public static bool showbubbles {
            get { return GameSettings.getBool("showbubbles", true); }
            set { GameSettings.setBool("showbubbles", value); }
        }

        public static bool showchat {
            get { return GameSettings.getBool("showchat", true); }
            set { GameSettings.setBool("showchat", value); }
        }

        public static bool blendTiles {
            get { return GameSettings.getBool("blendTiles", true); }
            set { GameSettings.setBool("blendTiles", value); }
        }

        public static string[] mutedPlayers {
            get { return GameSettings.getString("muted_players", "").Split(','); }
        }

        /// <summary>
        /// Adds the name if absent or removes it if present, then rebuilds the comma string and
        /// flushes. Example: with "a,b" stored, toggling "b" stores "a" and toggling "c" stores
        /// "a,b,c".
        /// </summary>
        public static void toggleMutePlayer(string player) {
            List<string> mutedPlayers = Globals.mutedPlayers.ToList();
            if(mutedPlayers.Contains(player))
                mutedPlayers.Remove(player);
            else
                mutedPlayers.Add(player);
            
            string val = "";
            for (int i = 0; i < mutedPlayers.Count; i++)
                val += string.Format("{0}{1}", mutedPlayers[i], i == mutedPlayers.Count - 1 ? "" : ",");

            GameSettings.setString("muted_players", val);
            GameSettings.Flush();
        }

    }

    public class Functions {
        /// <summary>
        /// Linear in stat: 0 gives 2 and 75 gives 8; fury multiplies by 1.5, so 75 with fury gives
        /// 12.
        /// </summary>
        public static float Dexterity(int stat, bool fury) {
            return (2 + 6 * (stat / 75f)) * (fury ? 1.5f : 1f);
        }

        /// <summary>
        /// Paralysis returns 0 before anything else; otherwise stat 75 gives 8, halved to 4 when
        /// slowed, then multiplied by mult.
        /// </summary>
        public static float Speed(int stat, bool slowed, bool paralyzed, float mult) {
            if (paralyzed) return 0;
            return (3 + 5 * (stat / 75f)) * (slowed ? 0.5f : 1) * mult;
        }

        /// <summary>
        /// Stat 0 gives 0.5 and stat 50 gives 1.5.
        /// </summary>
        public static float Attack(int stat) {
            return 0.5f + stat / 50f;
        }
    }

    public struct AnalyticGroups {
        public static string Startup = "Startup";
        public static string Purchases = "Purchases";
        public static string IAP = "IAP";
    }
}
