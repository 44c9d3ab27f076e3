/*
 * Holds one leaderboard entry. Its Write and Read bodies are empty, so a round trip through them
 * transfers no bytes.
 */
using JalbeVia.Tools;

namespace WelleMex.Structures {
    public class LeaderboardData {
        public string Name { get; set; }
        public short Skin { get; set; }
        public int Score { get; set; }
        public int Place { get; set; }

        public void Write(ByteWriter w) {
        }

        public void Read(ByteReader r) {
        }
    }
}
