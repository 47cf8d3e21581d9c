/*
 * Lists games in play where it is the user's turn, oldest turn start first. Each game is bound
 * with the time left in a fixed 12-hour turn window. OnUpdateTime refreshes the list so the
 * countdowns are drawn again.
 */
using System;
using System.Linq;
using Sysavan.Domain;
using Sysavan.Domain.Enums;
using Sysavan.Domain.Games;
using Sysavan.Services.Infrastructure;

namespace Sysavan.Presentation.HomePage.Home.GameMenu.GameListViews {
	public class CurrentUserTurnGameListView : GameListView {
		protected override void OnUpdateTime() {
			listView.Refresh();
		}

		protected override void OnViewBinding(Game item, GameItemView view, GameUser currentUser,
			GameUser competitorUser) {
			var currentUserTurnGameItemView = (CurrentUserTurnGameItemView)view;

			var point = item.GetCompetitorPoints(userId);

			currentUserTurnGameItemView.Set(competitorUser.id, competitorUser.displayName, competitorUser.avatarPartIds,
				item.type == GameType.Friendly, 0, competitorUser.level, 0, currentUser.points,
				point != null ? point.Value : 0, item.newChatMessageCount, GetRemainingTime(item));
		}

		protected override Game[] Query(Game[] unfilteredGames) {
			// When ordering by a nullable DateTime, games with no turnStartedDate sort ahead of
			// all dated ones.
			return unfilteredGames.Where(game => game.state == GameState.Playing && game.IsUserTurn(userId))
				.OrderBy(game => game.turnStartedDate).ToArray();
		}

		private string GetRemainingTime(Game game) {
			if (game.turnStartedDate != null) {
				var turnDeadlineTimeSpan = new TimeSpan(12, 0, 0);
				// A turnStartedDate later than server time makes turnElapsed negative, so the
				// remaining time comes out above 12 hours.
				var turnElapsed = ServerTime.now - (DateTime)game.turnStartedDate;
				var remainingTime = turnDeadlineTimeSpan - turnElapsed;

				// Overdue turns show 0:00 instead of a negative time.
				if (remainingTime.Ticks < 0L) {
					remainingTime = new TimeSpan(0, 0, 0);
				}

				// Example: a turn started 3h15m ago gives 12:00 − 3:15 = 8:45, shown as "8:45".
				return remainingTime.ToString("h\\:mm");
			}

			// With no turn start recorded, a fixed Persian label is shown in place of a time.
			return "خطا";
		}
	}
}
