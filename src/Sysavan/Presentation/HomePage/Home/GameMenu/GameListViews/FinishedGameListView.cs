/*
 * Shows games that are no longer playing, ended most recently first. Query also trims storage so
 * that only the ten newest are kept. Each row gets a result word, an optional cause, a color and
 * the time since the game ended. The clear button deletes every listed game, empties the rows and
 * refreshes.
 */
using Sysavan.Domain;
using Sysavan.Domain.Games;
using Sysavan.Domain.Enums;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine;

namespace Sysavan.Presentation.HomePage.Home.GameMenu.GameListViews {
	public class FinishedGameListView : CompetitorUserTurnGameListView {
		public Button clearButton;
		public Color lostColor;
		public Color tieColor;
		public Color wonColor;

		protected override void OnViewBinding(Game item, GameItemView view, GameUser currentUser,
			GameUser competitorUser) {
			var completedGameItemView = (FinishedGameItemView)view;

			GenerateResultText(item, out var result, out var cause, out var color);
			// A missing endDate is logged, and the elapsed time is then measured from
			// default(DateTime).
			if (!item.endDate.HasValue) {
				Debug.LogError("endDate is null!", view);
			}
			var endDate = item.endDate ?? default(System.DateTime);
			var point = item.GetCompetitorPoints(userId);

			completedGameItemView.Set(competitorUser.id, competitorUser.displayName, competitorUser.avatarPartIds,
				item.type == GameType.Friendly, 0, competitorUser.level, 0, currentUser.points,
				point != null ? point.Value : 0, item.newChatMessageCount, GetElapsedTime(endDate),
				result, cause, color);
		}

		protected override Game[] Query(Game[] unfilteredGames) {
			// Descending order on a nullable endDate puts games with no endDate last, so they are
			// the first to be trimmed.
			var games = unfilteredGames.Where(game => game.state != GameState.Playing)
				.OrderByDescending(game => game.endDate).ToList();
			// Example: 13 finished games delete indices 12, 11 and 10. The array returned on this
			// pass still holds all 13.
			for (var i = games.Count - 1; i >= 10; i--) {
				gameHelperService.DeleteGame(games[i].id);
			}

			return games.ToArray();
		}

		private void Awake() {
			clearButton.onClick.AddListener(OnClearGames);
		}

		private void GenerateResultText(Game game, out string resultText, out string lostCauseText, out Color resultColor) {
			var result = game.GetResult(userId);

			// When no case matches, the defaults are an empty result, a null cause (so the score
			// line shows) and a transparent black Color.
			resultText = "";
			lostCauseText = null;
			resultColor = new Color();

			switch (result.state) {
				case ResultState.Won:
					resultText = "بردی";
					// The same lostCause gives a different cause string depending on whether the
					// user won or lost. Any other cause leaves it null, so the score is shown.
					if (result.lostCause == ResultLostCause.YourTimesUp) {
						lostCauseText = "وقت حریف تموم شد";
					}

					resultColor = wonColor;
					break;
				case ResultState.Lost:
					resultText = "باختی";
					if (result.lostCause == ResultLostCause.YourTimesUp) {
						lostCauseText = "وقتت تموم شد";
					}

					resultColor = lostColor;
					break;
				// A tie never sets a cause, so tied rows always show the score.
				case ResultState.Tie:
					resultText = "مساوی";
					resultColor = tieColor;
					break;
			}
		}

		private void OnClearGames() {
			// Every game currently in the list is deleted through gameHelperService before the
			// rows are cleared and Refresh is called.
			foreach (var item in listView.items) {
				gameHelperService.DeleteGame(item.id);
			}

			listView.Clear();
			Refresh();
		}
	}
}
