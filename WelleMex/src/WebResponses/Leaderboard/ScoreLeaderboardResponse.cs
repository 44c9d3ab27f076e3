/*
 * Holds a list of leaderboard entries together with an error string.
 */
using WelleMex.Structures;
using System.Collections.Generic;

namespace WelleMex.WebResponses.Leaderboard {
    public class ScoreLeaderboardResponse {
        public List<LeaderboardData> Data { get; set; }
        public string Error { get; set; }
    }
}
