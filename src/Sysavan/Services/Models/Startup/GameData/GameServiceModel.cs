/*
 * Describes one game between two users: its settings, state and dates, one result per user, the
 * rounds with their categories, and each user's answers per round. firstUser and secondUser pair
 * with firstUserGameResult and secondUserGameResult. userGameRounds is one flat array for both
 * users, told apart by userId and round.
 */
using Sysavan.Domain.Enums;
using System;

namespace Sysavan.Services.Models.Startup.GameData
{
    public class GameServiceModel
    {
        public Difficulty difficulty { get; set; }
        /// <summary>
        /// endDate and turnStartedDate are nullable, while startDate and gameModifiedDate always
        /// hold a date.
        /// </summary>
        public DateTime? endDate { get; set; }
        public UserModel firstUser { get; set; }
        public UserGameResultModel firstUserGameResult { get; set; }
        public DateTime gameModifiedDate { get; set; }
        public GameRoundModel[] gameRounds { get; set; }
        public GameState gameState { get; set; }
        public GameType gameType { get; set; }
        public long id { get; set; }
        public UserModel secondUser { get; set; }
        public UserGameResultModel secondUserGameResult { get; set; }
        public DateTime startDate { get; set; }
        public DateTime? turnStartedDate { get; set; }
        public UserGameRoundModel[] userGameRounds { get; set; }

        public class GameRoundModel
        {
            public Category[] categories { get; set; }
            public string encryptedGameJson { get; set; }
            public string gameJson { get; set; }
            public GameRoundNumber round { get; set; }
            /// <summary>
            /// Nullable, so a round can exist with no category chosen from categories.
            /// </summary>
            public Category? selectedCategory { get; set; }
        }

        public class UserGameResultModel
        {
            public int coinsReward { get; set; }
            public int experienceReward { get; set; }
            public int receivedScore { get; set; }
        }

        /// <summary>
        /// One user's attempt at one round; userId says whose it is, and finished marks completion.
        /// </summary>
        public class UserGameRoundModel
        {
            public DateTime createdDate { get; set; }
            public bool finished { get; set; }
            /// <summary>
            /// A string id here, unlike the numeric game id.
            /// </summary>
            public string id { get; set; }
            public bool markedQuestionsAsSeen { get; set; }
            public GameRoundNumber round { get; set; }
            public UserGameRoundDetailModel[] userGameRoundDetails { get; set; }
            public long userId { get; set; }

            public class UserGameRoundDetailModel
            {
                public string answerJson { get; set; }
                public DateTime? endDate { get; set; }
                public string id { get; set; }
                public TurnAnswerIndex index { get; set; }
                /// <summary>
                /// A nullable bool, so an answer can be stored as true, false or with no value.
                /// </summary>
                public bool? rightAnswered { get; set; }
                public DateTime startDate { get; set; }
            }
        }

        public class UserModel
        {
            public string avatarPartIds { get; set; }
            public string displayName { get; set; }
            public long id { get; set; }
            public int level { get; set; }
            public int points { get; set; }
        }
    }
}
