/*
 * Row view for one game in the game menu lists. It shows a user's info, a friendly-game label, the
 * points line and an unread-message counter.
 */
using System;
using Sysavan.Core.Views;
using Sysavan.Presentation.Avatars;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Home.GameMenu.GameListViews {
	public class GameItemView : MonoBehaviour, IItemView {
		public Button button;
		public GameObject friendlyGameLabel;
		public TextMeshProUGUI pointsText;
		public Counter unreadMessageCounter;
		public UserInfoView userInfoView;

		/// <summary>
		/// Filled by Zenject injection; it is protected, so derived views can read it.
		/// </summary>
		protected UnspecifiedCompetitor unspecifiedCompetitor;

		[Inject]
		public void InjectServices(UnspecifiedCompetitor unspecifiedCompetitor) {
			this.unspecifiedCompetitor = unspecifiedCompetitor;
		}

		public void RegisterOnClick(Action onClick) {
			// Listeners are cleared first, so calling this again on a reused row replaces the
			// handler instead of stacking a second one.
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(() => onClick());
		}

		public void Set(long userId, string displayName, string avatarPartIds, bool isFriendlyGame,
			float normalizedExperience, int level, int score, int currentUserPoints, int competitorUserPoints,
			int unreadMessageCount) {
			userInfoView.Set(userId, displayName, avatarPartIds, normalizedExperience, level, score);
			friendlyGameLabel.SetActive(isFriendlyGame);
			// The current user's points come first: 3 and 5 display as "3 - 5".
			pointsText.text = $"{currentUserPoints} - {competitorUserPoints}";
			unreadMessageCounter.intValue = unreadMessageCount;
		}
	}
}
