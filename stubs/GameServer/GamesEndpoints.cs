// Stand-in for the game's server: the Games controller (ranked and friendly matches, turns, questions, chat, history).
using System;
using System.Collections.Generic;
using System.Linq;
using Sysavan.Domain.Enums;
using Sysavan.Services.Models.Games;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Games;
using Round = Sysavan.WebApi.Models.Games.GameApiModel.GameRoundModel;
using Turn = Sysavan.WebApi.Models.Games.GameApiModel.UserGameRoundModel;

namespace GameServer
{
    public static class GamesEndpoints
    {
        public static void Map(Api api)
        {
            api.Post("Games/NewRankedMatch2", NewRankedMatch);
            api.Post("Games/RequestFriendlyMatch", RequestFriendlyMatch);
            api.Post("Games/NewFriendlyMatch", NewFriendlyMatch);
            api.Post("Games/RejectFriendlyMatch", c => RejectFriendlyMatch(c, false));
            api.Post("Games/BlockFriendlyMatch", c => RejectFriendlyMatch(c, true));
            api.Get("Games/GetGame", GetGame);
            api.Get("Games/GetMatchQuestions", GetMatchQuestions);
            api.Post("Games/MatchQuestionsWereSeen", MatchQuestionsWereSeen);
            api.Post("Games/SetMatchResult", SetMatchResult);
            api.Post("Games/ChangeCategories", ChangeCategories);
            api.Post("Games/UseHint", c => PayHelp(c, c.state.data.helpCoins));
            api.Post("Games/UseExtraTime", c => PayHelp(c, c.state.data.extraTimeCoins));
            api.Get("Games/GetGameChat", GetGameChat);
            api.Post("Games/SendGameMessage", SendGameMessage);
            api.Post("Games/BlockGameChat", BlockGameChat);
            api.Post("Games/ReportGameChat", ReportGameChat);
            api.Get("Games/GetGamesHistory", GetGamesHistory);
        }

        static Result Refuse(string message) => Api.Fail(ApiResultCode.GeneralError, message);
        static Result NoGame() => Api.Fail(ApiResultCode.GameNotFound, "بازی پیدا نشد");

        static GameApiModel Find(Call c, long gameId) =>
            c.state.games.TryGetValue(gameId, out var g) && (g.firstUser.id == c.account.details.id || g.secondUser.id == c.account.details.id) ? g : null;

        public static long Other(GameApiModel g, long userId) => g.firstUser.id == userId ? g.secondUser.id : g.firstUser.id;

        public static int Points(GameApiModel g, long userId) =>
            g.gameRounds.Where(t => t.userId == userId && t.finished).Sum(t => t.gameRoundDetails.Count(d => d.rightAnswered == true));

        static GameApiModel.UserModel User(State s, long id) => id == 0 ? new GameApiModel.UserModel() : User(s.accounts[id].details, 0);

        static GameApiModel.UserModel User(Sysavan.WebApi.Models.Startup.GameData.AccountDetailsApiModel a, int points) =>
            new GameApiModel.UserModel { id = a.id, displayName = a.displayName, avatarPartIds = a.avatarPartIds, level = a.level, points = points };

        static void Refresh(State s, GameApiModel g)
        {
            g.firstUser = User(s, g.firstUser.id);
            g.firstUser.points = Points(g, g.firstUser.id);
            g.secondUser = User(s, g.secondUser.id);
            g.secondUser.points = Points(g, g.secondUser.id);
            s.Touch(g);
        }

        static Difficulty DifficultyOf(params int[] levels)
        {
            var level = levels.Average();
            return level < 3 ? Difficulty.Easy : level < 6 ? Difficulty.Medium : level < 10 ? Difficulty.Hard : Difficulty.Expert;
        }

        static Turn AddTurn(GameApiModel g, GameRoundNumber round, long userId)
        {
            var turn = new Turn
            {
                id = Guid.NewGuid().ToString(), round = round, userId = userId, createdDate = State.Now,
                gameRoundDetails = new Turn.UserGameRoundDetailModel[0]
            };
            g.gameRounds = g.gameRounds.Append(turn).ToArray();
            return turn;
        }

        static void AddRound(State s, GameApiModel g, GameRoundNumber round, long starterId)
        {
            g.rounds = g.rounds.Append(new Round { round = round, categories = s.OfferCategories() }).ToArray();
            AddTurn(g, round, starterId);
        }

        static GameApiModel NewGame(State s, GameType type, Account first, Account second)
        {
            var g = new GameApiModel
            {
                id = s.NextGameId(), gameType = type, gameState = GameState.Playing, startDate = State.Now, turnStartedDate = State.Now,
                difficulty = second == null ? DifficultyOf(first.details.level) : DifficultyOf(first.details.level, second.details.level),
                firstUser = User(s, first.details.id), secondUser = User(s, second?.details.id ?? 0),
                firstUserGameResult = new GameApiModel.UserGameResultModel(), secondUserGameResult = new GameApiModel.UserGameResultModel(),
                rounds = new Round[0], gameRounds = new Turn[0]
            };
            AddRound(s, g, GameRoundNumber.One, first.details.id);
            s.games[g.id] = g;
            s.matches[g.id] = new Match();
            s.Touch(g);
            return g;
        }

        static string Encrypt(string json, Account reader) => json == null ? null : Api.crypto.Encrypt(json, reader.lastDeviceId);

        static Result NewRankedMatch(Call c)
        {
            var s = c.state;
            var me = c.account.details;
            var type = c.Body<RankedMatchApiInput>().type;
            s.UpdateEnergies(me);
            if (type == RankedMatchType.ByCoin && me.coins < s.data.settings.rankedMatchCoins)
                return Refuse("سکه کافی نداری");
            if (type == RankedMatchType.ByEnergy && me.energies < 1)
                return Refuse("انرژی کافی نداری");
            if (type == RankedMatchType.ByCoin)
                me.coins -= s.data.settings.rankedMatchCoins;
            else
                s.ConsumeEnergy(me);
            me.firstGamePlayed = true;

            var g = s.games.Values.Where(x => x.gameType == GameType.Ranked && x.gameState == GameState.Playing && x.secondUser.id == 0
                                              && x.firstUser.id != me.id && x.gameRounds.Length == 1 && x.gameRounds[0].finished)
                .OrderBy(x => x.startDate).FirstOrDefault();
            var output = new NewRankedMatchApiOutput();
            if (g == null)
            {
                g = NewGame(s, GameType.Ranked, c.account, null);
                output.starter = true;
                output.firstUserTurn = true;
            }
            else
            {
                g.secondUser = User(s, me.id);
                AddTurn(g, GameRoundNumber.One, me.id);
                g.turnStartedDate = State.Now;
                Refresh(s, g);
                var first = s.accounts[g.firstUser.id].details;
                output.firstUser = new NewRankedMatchApiOutput.UserDetailsModel
                {
                    id = first.id, displayName = first.displayName, avatarPartIds = first.avatarPartIds, level = first.level
                };
                output.firstUserTurn = false;
                output.encryptedGamesJson = Encrypt(s.matches[g.id].questions.GetValueOrDefault(GameRoundNumber.One), c.account);
                GameHub.PushToUser(s, first.id, "GameUpdated", g.id);
            }
            var round = g.rounds.Last();
            output.categories = round.categories;
            output.difficulty = g.difficulty;
            output.gameId = g.id;
            output.gameModifiedDate = g.gameModifiedDate;
            output.gameRound = round.round;
            output.gameRoundId = g.gameRounds.Last(t => t.userId == me.id).id;
            output.turnStartedDate = g.turnStartedDate;
            return Api.Ok(output);
        }

        public static void ResetFriendlyGameCount(State s, Account account)
        {
            if (account.friendlyGameCountDate == State.Now.Date)
                return;
            account.friendlyGameCountDate = State.Now.Date;
            account.details.friendlyGameCount = s.data.settings.dailyFriendlyGameCount;
        }

        static Result RequestFriendlyMatch(Call c)
        {
            var s = c.state;
            var me = c.account.details;
            var friendId = c.Body<RequestFriendlyMatchApiInput>().friendId;
            var friend = s.accounts.GetValueOrDefault(friendId);
            if (friend == null || friendId == me.id)
                return Api.Fail(ApiResultCode.NotFound, "کاربر پیدا نشد");
            ResetFriendlyGameCount(s, c.account);
            if (me.friendlyGameCount <= 0)
                return Refuse("تعداد بازی دوستانه امروزت تموم شده");
            var state = friend.details.friendlyGameRequest;
            if (friend.blockedRequesters.Contains(me.id) || state == FriendlyGameRequest.Close
                || state == FriendlyGameRequest.FriendsOnly && !friend.friends.Contains(me.id))
                return Api.Fail(ApiResultCode.FriendlyGameBlocked, "این کاربر بازی دوستانه رو مسدود کرده");
            if (s.games.Values.Any(g => g.gameType == GameType.Friendly && g.gameState == GameState.Playing
                                        && (g.firstUser.id == me.id && g.secondUser.id == friendId || g.firstUser.id == friendId && g.secondUser.id == me.id)))
                return Api.Fail(ApiResultCode.FriendlyGameAlreadyExists, "یک بازی تمام نشده با این کاربر داری");
            if (friend.friendlyGameRequests.Contains(me.id))
                return Api.Fail(ApiResultCode.RequestIsPending, "درخواست در انتظار تایید است");
            me.friendlyGameCount--;
            friend.friendlyGameRequests.Add(me.id);
            GameHub.PushToUser(s, friendId, "RequestFriendlyMatch",
                new { avatarPartIds = me.avatarPartIds, displayName = me.displayName, id = me.id, level = me.level, score = me.score });
            return Api.Ok();
        }

        static Result NewFriendlyMatch(Call c)
        {
            var s = c.state;
            var requesterId = c.Body<RequesterApiInput>().requesterId;
            if (!c.account.friendlyGameRequests.Remove(requesterId) || !s.accounts.ContainsKey(requesterId))
                return Api.Fail(ApiResultCode.NotFound, "درخواست بازی پیدا نشد");
            var requester = s.accounts[requesterId];
            var g = NewGame(s, GameType.Friendly, c.account, requester);
            GameHub.PushToUser(s, requesterId, "GameUpdated", g.id);
            var r = requester.details;
            return Api.Ok(new NewFriendlyMatchApiOutput
            {
                categories = g.rounds[0].categories, difficulty = g.difficulty, firstUserTurn = true, gameId = g.id,
                gameRound = GameRoundNumber.One, gameRoundId = g.gameRounds[0].id, modifiedDate = g.gameModifiedDate,
                turnStartedDate = g.turnStartedDate,
                secondUser = new NewFriendlyMatchApiOutput.UserDetailsModel { id = r.id, displayName = r.displayName, avatarPartIds = r.avatarPartIds, level = r.level }
            });
        }

        static Result RejectFriendlyMatch(Call c, bool block)
        {
            var requesterId = c.Body<RequesterApiInput>().requesterId;
            if (!c.account.friendlyGameRequests.Remove(requesterId))
                return Api.Fail(ApiResultCode.NotFound, "درخواست بازی پیدا نشد");
            if (block)
                c.account.blockedRequesters.Add(requesterId);
            GameHub.PushToUser(c.state, requesterId, "RejectFriendlyMatch", c.account.details.id);
            return Api.Ok();
        }

        static Result GetGame(Call c)
        {
            var g = long.TryParse(c.Query("gameId"), out var id) ? Find(c, id) : null;
            if (g == null)
                return NoGame();
            var copy = Api.json.Deserialize<GameApiModel>(Api.json.Serialize(g));
            var questions = c.state.matches[g.id].questions;
            foreach (var round in copy.rounds)
                if (g.gameRounds.Any(t => t.round == round.round && t.userId == c.account.details.id))
                    round.encryptedGameJson = Encrypt(questions.GetValueOrDefault(round.round), c.account);
            return Api.Ok(copy);
        }

        static Turn MyTurn(Call c, GameApiModel g, string turnId) =>
            g?.gameRounds.FirstOrDefault(t => t.id == turnId && t.userId == c.account.details.id);

        static Result GetMatchQuestions(Call c)
        {
            var s = c.state;
            var g = long.TryParse(c.Query("gameId"), out var id) ? Find(c, id) : null;
            var turn = MyTurn(c, g, c.Query("gameRoundId"));
            if (turn == null)
                return NoGame();
            var category = (Category)int.Parse(c.Query("category"));
            var round = g.rounds.First(r => r.round == turn.round);
            var match = s.matches[g.id];
            if (round.selectedCategory == null)
            {
                if (g.gameState != GameState.Playing)
                    return Api.Fail(ApiResultCode.GameTimeIsUp, "وقتت تموم شد");
                if (!round.categories.Contains(category))
                    return Api.Fail(ApiResultCode.NotFound, "این دسته برای این دور نیست");
                round.selectedCategory = category;
                round.categories = new[] { category };
                match.questions[round.round] = s.PickQuestions(category);
                s.Touch(g);
            }
            else if (round.selectedCategory != category)
                return Api.Fail(ApiResultCode.NotFound, "دسته این دور قبلا انتخاب شده");
            return Api.Ok(new MatchQuestionsApiOutput { encryptedGamesJson = Encrypt(match.questions[round.round], c.account), gameModifiedDate = g.gameModifiedDate });
        }

        static Result MatchQuestionsWereSeen(Call c)
        {
            var input = c.Body<MarkQuestionsAsSeenApiInput>();
            var g = Find(c, input.gameId);
            var turn = MyTurn(c, g, input.gameRoundId);
            if (turn == null)
                return NoGame();
            turn.seen = true;
            return Api.Ok();
        }

        static Result SetMatchResult(Call c)
        {
            var s = c.state;
            var me = c.account.details.id;
            var input = c.Body<MatchResultApiInput>();
            var g = Find(c, input.gameId);
            var turn = MyTurn(c, g, input.gameRoundId);
            if (turn == null)
                return NoGame();
            if (g.gameState != GameState.Playing)
                return Api.Fail(ApiResultCode.GameTimeIsUp, "وقتت تموم شد");
            if (turn.finished)
                return Api.Fail(ApiResultCode.AlreadyDone, "نتیجه این نوبت قبلا ثبت شده");
            GameAnswerServiceOutput[] answers;
            try
            {
                answers = Api.json.Deserialize<GameAnswerServiceOutput[]>(Api.crypto.Decrypt(input.encryptedAnswersJson, c.account.lastDeviceId))
                          ?? throw new FormatException();
            }
            catch (Exception)
            {
                return Refuse("پاسخ‌ها قابل خواندن نیست");
            }
            turn.gameRoundDetails = answers.OrderBy(a => a.partDetailsRound).Take(s.data.match.questionsPerRound)
                .Select(a => new Turn.UserGameRoundDetailModel
                {
                    answerJson = a.answerJson, endDate = a.endDate, id = a.id, index = a.partDetailsRound, rightAnswered = a.rightAnswered == true,
                    startDate = a.startDate
                }).ToArray();
            turn.finished = true;

            var other = Other(g, me);
            var otherTurn = g.gameRounds.FirstOrDefault(t => t.round == turn.round && t.userId != me);
            if (otherTurn == null)
            {
                if (other != 0)
                    AddTurn(g, turn.round, other);
            }
            else if ((int)turn.round == s.data.match.rounds - 1)
            {
                Finish(s, g, null);
                if (other != 0)
                    GameHub.PushToUser(s, other, "UserDetailsUpdated", s.UserDetails(other));
            }
            else
                AddRound(s, g, turn.round + 1, me);
            g.turnStartedDate = State.Now;
            Refresh(s, g);
            if (other != 0)
                GameHub.PushToUser(s, other, "GameUpdated", g.id);
            return Api.Ok();
        }

        static void Finish(State s, GameApiModel g, long? lateUserId)
        {
            g.gameState = lateUserId == null ? GameState.Finished
                : lateUserId == g.firstUser.id ? GameState.FirstPlayerTimeIsUp : GameState.SecondPlayerTimeIsUp;
            g.endDate = State.Now;
            g.firstUserGameResult = Reward(s, g, g.firstUser.id, g.secondUser.id, lateUserId);
            g.secondUserGameResult = Reward(s, g, g.secondUser.id, g.firstUser.id, lateUserId);
        }

        static GameApiModel.UserGameResultModel Reward(State s, GameApiModel g, long userId, long otherId, long? lateUserId)
        {
            var account = s.accounts[userId];
            var me = account.details;
            var m = s.data.match;
            var settings = s.data.settings;
            int mine = Points(g, userId), theirs = Points(g, otherId);
            var result = lateUserId == null ? Math.Sign(mine - theirs) : lateUserId == userId ? -1 : 1;
            var ranked = g.gameType == GameType.Ranked;
            var perAnswer = result > 0 ? settings.winEachTrueAnswerCoinsReward : result == 0 ? settings.drawEachTrueAnswerCoinsReward : settings.loseEachTrueAnswerCoinsReward;
            var coins = lateUserId == userId ? -Math.Min(me.coins, settings.reducingCoinsOnTimeFinished) : ranked ? perAnswer * mine : 0;
            var factor = account.experienceFactorExpiration > State.Now ? account.experienceFactor : 1;
            var experience = lateUserId == userId ? 0
                : (int)((m.rightAnswerExperience * mine + (result > 0 ? m.winExperience : result == 0 ? m.drawExperience : m.loseExperience)) * factor);
            var score = !ranked ? 0 : result > 0 ? m.winScore : result == 0 ? m.drawScore : -Math.Min(me.score, m.loseScore);
            me.coins += coins;
            me.score += score;
            s.AddExperience(account, experience);
            if (score != 0)
                account.scores.Add((State.Now, score));
            return new GameApiModel.UserGameResultModel { coinsReward = coins, experienceReward = experience, receivedScore = score };
        }

        public static void CheckTimeouts(State s, DateTime now)
        {
            var limit = TimeSpan.FromMinutes(s.data.match.turnMinutes);
            foreach (var g in s.games.Values.Where(g => g.gameState == GameState.Playing && g.secondUser.id != 0 && now - g.turnStartedDate > limit).ToList())
            {
                var late = g.gameRounds.First(t => !t.finished).userId;
                var winner = Other(g, late);
                Finish(s, g, late);
                Refresh(s, g);
                var kind = g.gameType == GameType.Friendly ? "Friendly" : "Ranked";
                GameHub.PushToUser(s, winner, $"Finished{kind}GameTimeForWinner", g.id);
                GameHub.PushToUser(s, late, $"Finished{kind}GameTimeForLoser", g.id);
                GameHub.PushToUser(s, winner, "UserDetailsUpdated", s.UserDetails(winner));
                GameHub.PushToUser(s, late, "UserDetailsUpdated", s.UserDetails(late));
            }
        }

        static Result ChangeCategories(Call c)
        {
            var s = c.state;
            var me = c.account.details;
            var input = c.Body<ChangeCategoriesApiInput>();
            var g = Find(c, input.gameId);
            var turn = MyTurn(c, g, input.gameRoundId);
            if (turn == null)
                return NoGame();
            var round = g.rounds.First(r => r.round == turn.round);
            if (g.gameState != GameState.Playing || turn.finished || round.selectedCategory != null)
                return Api.Fail(ApiResultCode.AlreadyDone, "دسته این دور انتخاب شده");
            if (me.coins < s.data.settings.changeCategoriesCoins)
                return Refuse("سکه کافی نداری");
            me.coins -= s.data.settings.changeCategoriesCoins;
            round.categories = s.OfferCategories(round.categories);
            s.Touch(g);
            return Api.Ok(round.categories);
        }

        static Result PayHelp(Call c, int coins)
        {
            var me = c.account.details;
            var cost = State.IsVip(me) ? (int)(coins * 0.75f) : coins;
            if (me.coins < cost)
                return Refuse("سکه کافی نداری");
            me.coins -= cost;
            return Api.Ok();
        }

        static Result GetGameChat(Call c)
        {
            var g = long.TryParse(c.Query("gameId"), out var id) ? Find(c, id) : null;
            if (g == null)
                return NoGame();
            long me = c.account.details.id, other = Other(g, me);
            var m = c.state.matches[g.id];
            m.unread.Remove(me);
            return Api.Ok(new GameChatApiOutput
            {
                chats = m.chat.ToList(), blockedChat = m.chatBlockedBy.Contains(me), otherUserBlockedChat = m.chatBlockedBy.Contains(other),
                reportedChat = m.chatReportedBy.Contains(me), otherUserReportedChat = m.chatReportedBy.Contains(other)
            });
        }

        static Result SendGameMessage(Call c)
        {
            var s = c.state;
            var me = c.account.details;
            var input = c.Body<GameMessageApiInput>();
            var g = Find(c, input.gameId);
            if (g == null)
                return NoGame();
            var other = Other(g, me.id);
            var m = s.matches[g.id];
            var error = other == 0 ? "هنوز حریفی نداری"
                : string.IsNullOrWhiteSpace(input.message) || IsEmptyText(input.message) ? "پیام خالیه"
                : me.chatBlocked ? "گفتگوی شما بخاطر رفتار نامناسب مسدود شده"
                : !me.chatEnabled ? "گفتگو برای تو غیر فعاله"
                : m.chatBlockedBy.Contains(me.id) ? "گفتگو رو مسدود کردی"
                : m.chatBlockedBy.Contains(other) ? "حریفت گفتگو رو مسدود کرده"
                : !s.accounts[other].details.chatEnabled ? "گفتگوی حریفت غیر فعاله" : null;
            if (error != null)
                return Api.Fail(ApiResultCode.SendMessageFailed, error);
            m.chat.Add(new GameChatApiOutput.ChatMessageModel { userId = me.id, message = input.message, createdDate = State.Now });
            m.unread[other] = m.unread.GetValueOrDefault(other) + 1;
            GameHub.PushToUser(s, other, "GameMessage", g.id, input.message);
            return Api.Ok();
        }

        static bool IsEmptyText(string message)
        {
            var model = Api.json.Deserialize<Sysavan.Services.Models.Messaging.MessageModel>(message);
            return model.type == Sysavan.Services.Models.Messaging.MessageType.Text
                && string.IsNullOrWhiteSpace(Api.json.Deserialize<Sysavan.Services.Models.Messaging.TextModel>(model.value).text);
        }

        static Result BlockGameChat(Call c)
        {
            var input = c.Body<BlockUserGameChatApiInput>();
            var g = Find(c, input.gameId);
            if (g == null)
                return NoGame();
            var blockedBy = c.state.matches[g.id].chatBlockedBy;
            if (input.chatBlocked)
                blockedBy.Add(c.account.details.id);
            else
                blockedBy.Remove(c.account.details.id);
            return Api.Ok();
        }

        static Result ReportGameChat(Call c)
        {
            var me = c.account.details.id;
            var g = Find(c, c.Body<ReportChatApiInput>().gameId);
            if (g == null)
                return NoGame();
            var m = c.state.matches[g.id];
            if (!m.chatReportedBy.Add(me))
                return Api.Fail(ApiResultCode.ChatAlreadyReported, "قبلا این کاربر رو گزارش کردی!");
            m.chatBlockedBy.Add(me);
            c.state.chatReports.Add((me, Other(g, me), g.id));
            return Api.Ok();
        }

        static Result GetGamesHistory(Call c)
        {
            var me = c.account.details.id;
            return Api.Ok(c.state.games.Values.Where(g => g.gameState != GameState.Playing && (g.firstUser.id == me || g.secondUser.id == me))
                .OrderByDescending(g => g.endDate).Take(20).Select(g =>
                {
                    var first = g.firstUser.id == me;
                    var result = first ? g.firstUserGameResult : g.secondUserGameResult;
                    var other = first ? g.secondUser : g.firstUser;
                    return new GameHistoryApiOutput
                    {
                        coins = result.coinsReward, experience = result.experienceReward, score = result.receivedScore, endDate = g.endDate.Value,
                        gameState = g.gameState, gameType = g.gameType, isGameStarter = first, userPoints = Points(g, me),
                        otherUserId = other.id == 0 ? (long?)null : other.id, otherUserDisplayName = other.displayName,
                        otherUserAvatarPartIds = other.avatarPartIds, otherUserLevel = other.level, otherUserPoints = Points(g, other.id)
                    };
                }).ToArray());
        }
    }
}
