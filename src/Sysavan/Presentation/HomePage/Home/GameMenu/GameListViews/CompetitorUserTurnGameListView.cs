/*
 * Lists games still in play where it is not the user's turn, putting the most recently started
 * turns first. Each game is bound to a CompetitorUserTurnGameItemView with how long the
 * competitor's turn has run. OnUpdateTime refreshes the list so the elapsed times are worked out
 * again against ServerTime.now.
 */
using System;
using Sysavan.Domain;
using Sysavan.Domain.Enums;
using Sysavan.Domain.Games;
using Sysavan.Services.Infrastructure;
using System.Linq;

namespace Sysavan.Presentation.HomePage.Home.GameMenu.GameListViews {
	public class CompetitorUserTurnGameListView : GameListView {
		/// <summary>
		/// Measures from sinceWhen to the current server time, formatted by DateTimeUtils;
		/// FinishedGameListView reuses it with the end date.
		/// </summary>
		protected string GetElapsedTime(DateTime sinceWhen) {
			return DateTimeUtils.ToPersianElapsedTimeString(sinceWhen, ServerTime.now);
		}

		protected override void OnUpdateTime() {
			listView.Refresh();
		}

		protected override void OnViewBinding(Game item, GameItemView view, GameUser currentUser,
			GameUser competitorUser) {
			var competitorTurnGameItemView = (CompetitorUserTurnGameItemView)view;

			// GetCompetitorPoints returns a nullable value; when it is missing, 0 is shown.
			var point = item.GetCompetitorPoints(userId);

			// Experience and score are passed as 0. Elapsed time counts from turn start, or from
			// modifiedDate when no turn start is recorded.
			competitorTurnGameItemView.Set(competitorUser.id, competitorUser.displayName, competitorUser.avatarPartIds,
				item.type == GameType.Friendly, 0, competitorUser.level, 0, currentUser.points,
				point != null ? point.Value : 0, item.newChatMessageCount,
				GetElapsedTime(item.turnStartedDate ?? item.modifiedDate));
		}

		/// <summary>
		/// The sort key uses the same fallback as the displayed time, so the row order matches the
		/// labels.
		/// </summary>
		protected override Game[] Query(Game[] unfilteredGames) {
			return unfilteredGames
				.Where(game => game.state == GameState.Playing && !game.IsUserTurn(userId))
				.OrderByDescending(game => game.turnStartedDate ?? game.modifiedDate).ToArray();
		}
	}
}
