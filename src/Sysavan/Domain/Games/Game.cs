/*
 * Two-player game record holding both users, their rewards, rounds and per-user turns. Most
 * helpers take the caller's user id and decide who is current and who is the competitor by
 * comparing it with firstUser.id. From that view they derive points, turn ownership and a
 * GameResult. Round order comes from roundNumber, not list position, and the latest round drives
 * both the turn checks and which points are counted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sysavan.Domain.Enums;

namespace Sysavan.Domain.Games
{
    public class Game : Entity
    {
        public Difficulty difficulty { get; set; }
        public DateTime? endDate { get; set; }

        public GameUser firstUser { get; set; }
        public GameReward firstUserReward { get; set; }

        /// <summary>
        ///     True if first player turn, false if second player turn.
        /// </summary>
        public bool? firstUserTurn { get; set; }

        public long id { get; set; } // Not UUID
        public DateTime modifiedDate { get; set; }
        /// <summary>
        /// Changed only through IncrementNewChatMessageCount and SetNewChatMessageCount.
        /// </summary>
        public int newChatMessageCount { get; private set; }

        /// <summary>
        ///     It's null if current user didn't found any competitor yet.
        /// </summary>
        public GameUser secondUser { get; set; }

        public GameReward secondUserReward { get; set; }

        /// <summary>
        ///     Reward animation must not play after user rejoin to the game.
        /// </summary>
        public bool showedReward { get; set; }

        public DateTime startDate { get; set; }
        public GameState state { get; set; }
        public DateTime? turnStartedDate { get; set; }
        public GameType type { get; set; }

        public List<GameRound> rounds { get; set; } = new(4);

        public List<GameTurn> turns { get; set; } = new(8);

        /// <summary>
        /// Any id other than firstUser.id is treated as the second player, whose competitor is
        /// firstUser. For the first player it returns secondUser, or null when secondUser is null
        /// or still has id 0.
        /// </summary>
        public GameUser GetCompetitor(long currentUserId)
        {
            if (firstUser.id != currentUserId) 
                return firstUser;

            if (secondUser is { id: 0 }) 
                return null;

            return secondUser;
        }

        /// <summary>
        /// Mirror of GetCompetitor: any id other than firstUser.id resolves to secondUser, with no
        /// check that the id belongs to this game.
        /// </summary>
        public GameUser GetCurrentUser(long currentUserId)
        {
            if (firstUser.id != currentUserId)
                return secondUser;

            return firstUser;
        }
        
        public GameReward GetCurrentUserReward(long currentUserId)
        {
            if (firstUser.id != currentUserId)
                return secondUserReward;

            return firstUserReward;
        }

        /// <summary>
        /// Picks the highest roundNumber regardless of list order; returns null when rounds is
        /// empty.
        /// </summary>
        public GameRound GetLatestRound()
        {
            return rounds.OrderByDescending(round => round.roundNumber).FirstOrDefault();
        }

        public GameResult GetResult(long currentUserId)
        {
            return new GameResult(this, currentUserId);
        }

        public GameRound[] GetSortedRounds()
        {
            return rounds.OrderBy(round => round.roundNumber).ToArray();
        }

        public GameTurn GetTurnByRound(GameRound value, long userId)
        {
            return turns.Find(turn => turn.roundNumber == value.roundNumber && turn.userId == userId);
        }

        public void IncrementNewChatMessageCount()
        {
            newChatMessageCount++;
        }

        /// <summary>
        /// While Playing, sums the competitor's right answers over turns outside the latest round;
        /// for example, 2 right in round One and 1 in round Two, with Two latest, gives 2. In every
        /// other state it returns the stored points.
        /// </summary>
        public int? GetCompetitorPoints(long currentUserId)
        {
            var competitorUser = GetCompetitor(currentUserId);

            if (competitorUser is null)
                return null;

            return state switch
            {
                GameState.Playing => turns
                    .Where(t => t.userId == competitorUser.id && 
                                t.roundNumber != GetLatestRound().roundNumber)
                    .Sum(t2 => t2.answers.Sum(a => a.rightAnswered ? 1 : 0)),

                _ => competitorUser.points
            };
        }

        /// <summary>
        /// Requires at least one round. The player who starts the latest round has the turn while
        /// their turn is missing or unfinished; the other player has it only once a turn exists for
        /// them and is unfinished.
        /// </summary>
        public bool IsUserTurn(long userId)
        {
            var latestRound = GetLatestRound();
            var latestTurn = GetTurnByRound(latestRound, userId);

            if (UserStartsRound(userId, latestRound.roundNumber))
            {
                return latestTurn == null || latestTurn.finished is false;
            }

            return latestTurn is { finished: false };
        }

        public void SetNewChatMessageCount(int value)
        {
            newChatMessageCount = value;
        }

        public bool UserStartsRound(long userId, GameRoundNumber roundNumber)
        {
            var isFirstUser = firstUser.id == userId;
            // Even round values go to the first user: for the second user in round Two (value 1),
            // false == false gives true.
            var result = ((int)roundNumber % 2 == 0) == isFirstUser;

            return result;
        }
    }
}
