/*
 * Turns a Game's state into a win, loss or tie from one user's view; the result is built once, in
 * the constructor.
 */
namespace Sysavan.Domain.Games
{
    public class GameResult
    {
        public ResultLostCause? lostCause { get; set; }
        public ResultState state { get; set; }

        public GameResult(Game game, long currentUserId)
        {
            var currentUser = game.GetCurrentUser(currentUserId);
            var competitorUser = game.GetCompetitor(currentUserId);
            // A missing competitor counts as 0 points.
            var competitorPoints = competitorUser?.points ?? 0;

            switch (game.state)
            {
                case Enums.GameState.Playing:
                    state = ResultState.Playing;
                    break;

                case Enums.GameState.FirstPlayerTimeIsUp:
                    // Compares references, so currentUser must be the same GameUser object as
                    // game.firstUser; TimesUp is set for winner and loser alike.
                    state = currentUser == game.firstUser ? ResultState.Lost : ResultState.Won;
                    lostCause = ResultLostCause.TimesUp;
                    break;

                case Enums.GameState.SecondPlayerTimeIsUp:
                    state = currentUser == game.secondUser ? ResultState.Lost : ResultState.Won;
                    lostCause = ResultLostCause.TimesUp;
                    break;

                // Points decide the outcome, and LessPoints is set whenever they differ, whoever
                // won: 5 against 3 gives Won with LessPoints, while a tie leaves lostCause null.
                case Enums.GameState.Finished:
                    if (currentUser.points > competitorPoints)
                    {
                        state = ResultState.Won;
                        lostCause = ResultLostCause.LessPoints;
                        break;
                    }

                    if (currentUser.points < competitorPoints)
                    {
                        state = ResultState.Lost;
                        lostCause = ResultLostCause.LessPoints;
                        break;
                    }

                    state = ResultState.Tied;
                    break;
            }
        }
    }
}
