/*
 * A finished-game row built on the competitor-turn row, which supplies the elapsed time. It adds
 * the result text and shows either the score line or a cause line. It also tints both foreground
 * labels with the result color.
 */
using System;
using Sysavan.Domain;
using Sysavan.Domain.Games;
using TMPro;
using UnityEngine;

namespace Sysavan.Presentation.HomePage.Home.GameMenu.GameListViews {
	public class FinishedGameItemView : CompetitorUserTurnGameItemView {
		public TextMeshProUGUI causeForegroundText;
		public TextMeshProUGUI causeText;
		public TextMeshProUGUI resultForegroundText;
		public TextMeshProUGUI resultText;

		public void Set(long userId, string displayName, string avatarPartIds, bool isFriendlyGame,
			float normalizedExperience, int level, int score, int currentUserPoints, int competitorUserPoints,
			int unreadMessageCount, string elapsedTime, string result, string cause, Color color) {
			Set(userId, displayName, avatarPartIds, isFriendlyGame, normalizedExperience, level, score, currentUserPoints,
				competitorUserPoints, unreadMessageCount, elapsedTime);
			resultText.text = result;
			// Both pointsText and causeText are set active or inactive on every call, so whichever
			// one showed before is replaced. The score template puts the competitor's points
			// before the user's.
			if (String.IsNullOrEmpty(cause)) {
				pointsText.gameObject.SetActive(true);
				causeText.gameObject.SetActive(false);
				pointsText.text = $"حریف {competitorUserPoints} - {currentUserPoints} شما";
			} else {
				pointsText.gameObject.SetActive(false);
				causeText.gameObject.SetActive(true);
				causeText.text = cause;
			}
			// Only the foreground labels take the color; resultText and causeText keep their own.
			resultForegroundText.color = color;
			causeForegroundText.color = color;
		}
	}
}
