/*
 * A game-list row that adds an elapsed-time label to the fields the base GameItemView fills. The
 * visibility property checks whether the container is assigned before touching it. Set fills the
 * base fields first and then handles the time label.
 */
using Sysavan.Domain;
using TMPro;
using UnityEngine;

namespace Sysavan.Presentation.HomePage.Home.GameMenu.GameListViews {
	public class CompetitorUserTurnGameItemView : GameItemView {
		public TextMeshProUGUI elapsedTimeText;
		public Transform elpasedTimeTextContainer;

		/// <summary>
		/// When the container is not assigned, reads return false and writes do nothing, so callers
		/// need not check it.
		/// </summary>
		public bool elpasedTimeVisibility {
			get {
				if (!elpasedTimeTextContainer) {
					return false;
				}

				return elpasedTimeTextContainer.gameObject.activeSelf;
			}
			set {
				if (elpasedTimeTextContainer) {
					elpasedTimeTextContainer.gameObject.SetActive(value);
				}
			}
		}

		public void Set(long userId, string displayName, string avatarPartIds, bool isFriendlyGame,
			float normalizedExperience, int level, int score, int currentUserPoints, int competitorUserPoints,
			int unreadMessageCount, string elapsedTime) {
			Set(userId, displayName, avatarPartIds, isFriendlyGame, normalizedExperience, level, score, currentUserPoints,
				competitorUserPoints, unreadMessageCount);

			// For unspecifiedCompetitor the container is hidden and the text is left as it was.
			// For any other user only the text is written and visibility is not changed here.
			if (userId == unspecifiedCompetitor.id) {
				elpasedTimeVisibility = false;
			} else {
				elapsedTimeText.text = elapsedTime;
			}
		}
	}
}
