/*
 * A row for games where it is the user's turn: it fills the base fields, then writes a
 * remaining-time string, already formatted by the caller, into its own label.
 */
using Sysavan.Domain;
using TMPro;

namespace Sysavan.Presentation.HomePage.Home.GameMenu.GameListViews {
	public class CurrentUserTurnGameItemView : GameItemView {
		public TextMeshProUGUI remainingTimeText;

		public void Set(long userId, string displayName, string avatarPartIds, bool isFriendlyGame,
			float normalizedExperience, int level, int score, int currentUserPoints, int competitorUserPoints,
			int unreadMessageCount, string remainingTime) {
			Set(userId, displayName, avatarPartIds, isFriendlyGame, normalizedExperience, level, score, currentUserPoints,
				competitorUserPoints, unreadMessageCount);
			remainingTimeText.text = remainingTime;
		}
	}
}
