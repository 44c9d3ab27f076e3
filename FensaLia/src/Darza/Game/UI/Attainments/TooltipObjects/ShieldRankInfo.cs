/*
 * An empty class with only a parameterless constructor; it carries no data.
 */
namespace FensaLia.Darza.Game.UI.Attainments.TooltipObjects {
	public class ShieldRankInfo {
		public ShieldRankInfo() {
		}
	}
}
