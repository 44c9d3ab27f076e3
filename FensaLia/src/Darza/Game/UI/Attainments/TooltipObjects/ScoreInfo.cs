/*
 * Holds two score counts, a total and a current value, set through the constructor.
 */
namespace FensaLia.Darza.Game.UI.Attainments.TooltipObjects {
	public class ScoreInfo {
		public int TotalScore;
		public int CurrentScore;

		public ScoreInfo(int totalScore, int currentScore) {
			TotalScore = totalScore;
			CurrentScore = currentScore;
		}
	}
}
