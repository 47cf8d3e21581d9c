// Stand-in for the game's server: the GroupGames controller (ready states, search and matching, turns, history).
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sysavan.Domain.Enums;
using Sysavan.Services.Models.GroupGames;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.GroupGames;
using Sysavan.WebApi.Models.GroupGames.States;

namespace GameServer
{
    public static class GroupGamesEndpoints
    {
        public static void Map(Api api)
        {
            api.Get("GroupGames/GetGroupState", GetGroupState);
            api.Post("GroupGames/SetReadyState", SetReadyState);
            api.Post("GroupGames/StartSearching", StartSearching);
            api.Post("GroupGames/StopSearching", StopSearching);
            api.Get("GroupGames/GetCurrentGame", c => InGame(c, out var g, out var game) ?? Api.Ok(GameApi(c.state, game)));
            api.Post("GroupGames/StartGame", StartGame);
            api.Post("GroupGames/ConfirmStartGame", ConfirmStartGame);
            api.Post("GroupGames/PlayGame", PlayGame);
            api.Get("GroupGames/GetTurnDetails", GetTurnDetails);
            api.Get("GroupGames/GetGameHistories", GetGameHistories);
            api.Get("GroupGames/GetGameHistory", GetGameHistory);
        }

        static Result NoGame() => Api.Fail(ApiResultCode.GameNotFound, "بازی گروهی در جریان نیست");
        static Result NoRound() => Api.Fail(ApiResultCode.NotFound, "این نوبت پیدا نشد");

        static Result InGame(Call c, out Group g, out GroupGame game)
        {
            g = GroupsEndpoints.MyGroup(c);
            game = g == null ? null : c.state.ActiveGroupGame(g);
            return g == null ? GroupsEndpoints.NotInGroup() : game == null ? NoGame() : null;
        }

        static ActiveGameUserApiModel ActiveUser(State s, GroupGame game, GroupGameSide side, long id)
        {
            var d = s.accounts[id].details;
            return new ActiveGameUserApiModel
            {
                id = id, displayName = d.displayName, avatarPartIds = d.avatarPartIds, level = d.level,
                playedTime = game.rounds.Count(r => game.Turn(r, side)?.userId == id)
            };
        }

        static (string title, int badge) Look(State s, GroupGame game, GroupGameSide side) =>
            game.endDate == null && s.groups.TryGetValue(side.groupId, out var g) ? (g.title, g.badge) : (side.title, side.badge);

        static GroupGameApiOutput GameApi(State s, GroupGame game)
        {
            var (t1, b1) = Look(s, game, game.first);
            var (t2, b2) = Look(s, game, game.second);
            return new GroupGameApiOutput
            {
                id = game.id, startDate = game.startDate, endDate = game.endDate, categoriesJson = Api.json.Serialize(game.categories),
                firstGroupId = game.first.groupId, firstGroupTitle = t1, firstGroupBadge = b1, firstGroupPoints = s.GroupGamePoints(game, game.first),
                secondGroupId = game.second.groupId, secondGroupTitle = t2, secondGroupBadge = b2, secondGroupPoints = s.GroupGamePoints(game, game.second),
                groupGameRounds = game.rounds.Select(r => new GroupGameRoundApiModel
                {
                    id = r.id, index = r.index, category = r.category,
                    firstUserId = r.first?.userId, firstUserAnsweredCount = r.first?.answers.Count, firstUserStarCount = r.first?.stars, firstUserTurnFinished = r.first?.finished,
                    secondUserId = r.second?.userId, secondUserAnsweredCount = r.second?.answers.Count, secondUserStarCount = r.second?.stars, secondUserTurnFinished = r.second?.finished
                }).ToList(),
                groupGameUsers = game.first.users.Concat(game.second.users).Select(id => s.accounts[id].details)
                    .Select(d => new GroupGameUserApiModel { id = d.id, displayName = d.displayName, avatarPartIds = d.avatarPartIds, level = d.level }).ToList()
            };
        }

        static GroupGameHistoryApiOutput History(State s, GroupGame game)
        {
            var api = GameApi(s, game);
            return new GroupGameHistoryApiOutput
            {
                id = game.id, endDate = game.endDate.Value,
                firstGroupId = api.firstGroupId, firstGroupTitle = api.firstGroupTitle, firstGroupBadge = api.firstGroupBadge, firstGroupPoints = api.firstGroupPoints,
                secondGroupId = api.secondGroupId, secondGroupTitle = api.secondGroupTitle, secondGroupBadge = api.secondGroupBadge, secondGroupPoints = api.secondGroupPoints
            };
        }

        static Result GetGroupState(Call c)
        {
            var s = c.state;
            var set = s.data.groupGames;
            var g = GroupsEndpoints.MyGroup(c);
            if (g == null)
                return GroupsEndpoints.NotInGroup();
            var game = s.ActiveGroupGame(g);
            var last = s.groupGames.Where(x => x.endDate != null && x.Side(g.id) != null).OrderBy(x => x.endDate).LastOrDefault();
            var users = g.gameState == GroupGameState.Searching ? g.participants.Select(g.Member).Where(m => m != null) : g.members;
            ActiveGameDetailsApiModel details = null;
            if (game != null)
            {
                var (mine, other) = (game.Side(g.id), game.Other(game.Side(g.id)));
                var api = GameApi(s, game);
                details = new ActiveGameDetailsApiModel
                {
                    startDate = game.startDate,
                    firstGroupId = api.firstGroupId, firstGroupTitle = api.firstGroupTitle, firstGroupBadge = api.firstGroupBadge, firstGroupPoints = api.firstGroupPoints,
                    secondGroupId = api.secondGroupId, secondGroupTitle = api.secondGroupTitle, secondGroupBadge = api.secondGroupBadge, secondGroupPoints = api.secondGroupPoints,
                    users = mine.users.Select(id => ActiveUser(s, game, mine, id)).ToList(),
                    opponents = other.users.Select(id => ActiveUser(s, game, other, id)).ToList()
                };
            }
            return Api.Ok(new GroupStateApiOutput
            {
                state = g.gameState, userReadyState = g.Member(c.account.details.id).ready, activeGameDetails = details,
                lastFinishedGame = last == null ? null : History(s, last),
                users = users.Select(m => (m, d: s.accounts[m.id].details)).Select(p => new GroupUserApiModel
                {
                    id = p.m.id, displayName = p.d.displayName, avatarPartIds = p.d.avatarPartIds, level = p.d.level, score = p.d.score,
                    role = p.m.role, readyForGroupGame = p.m.ready
                }).ToList(),
                coinRewardForWinning = set.coinRewardForWinning, coinRewardForTying = set.coinRewardForTying, coinRewardForLosing = set.coinRewardForLosing,
                gameDurationHours = set.gameDurationHours, participantNumbers = set.participantNumbers, startGameCoins = set.startGameCoins
            });
        }

        static Result SetReadyState(Call c)
        {
            var g = GroupsEndpoints.MyGroup(c);
            if (g == null)
                return GroupsEndpoints.NotInGroup();
            g.Member(c.account.details.id).ready = c.Body<SetReadyStateApiInput>().isReady;
            return Api.Ok();
        }

        static Result CheckSearch(Call c, GroupGameState state, out Group g)
        {
            g = GroupsEndpoints.MyGroup(c);
            if (g == null)
                return GroupsEndpoints.NotInGroup();
            c.state.ActiveGroupGame(g);
            if (g.Member(c.account.details.id).role == GroupRole.Member)
                return GroupsEndpoints.NoPermission();
            if (g.gameState != state)
                return Api.Fail(ApiResultCode.AlreadyDone, state == GroupGameState.Idle
                    ? "کاربر دیگه‌ای جستجوی بازی گروهی رو شروع کرده" : "کاربر دیگه‌ای جستجوی بازی گروهی رو لغو کرده");
            return null;
        }

        static Result StartSearching(Call c)
        {
            var ids = c.Body<StartSearchingApiInput>().userIds?.Distinct().ToArray() ?? new long[0];
            var s = c.state;
            if (CheckSearch(c, GroupGameState.Idle, out var g) is Result fail)
                return fail;
            if (!s.data.groupGames.participantNumbers.Contains(ids.Length))
                return Api.Fail(ApiResultCode.GeneralError,
                    $"تعداد افرادی که برای شرکت در بازی گروهی انتخاب کردی باید {string.Join(" یا ", s.data.groupGames.participantNumbers)} باشه");
            if (ids.Any(id => g.Member(id) == null))
                return Api.Fail(ApiResultCode.UserNotFoundInGroup, "یکی از کاربرها مجاز به بازی گروهی نیست");
            (g.gameState, g.participants, g.searcherId) = (GroupGameState.Searching, ids, c.account.details.id);
            s.AddGroupEvent(g, GroupEventType.GroupGameSearching, g.searcherId, new { user = s.GroupUserJson(g.searcherId) });
            var rival = s.groups.Values.Where(x => x != g && x.gameState == GroupGameState.Searching && x.participants.Length == ids.Length).FirstOrDefault();
            if (rival != null)
                s.CreateGroupGame(rival, g);
            return Api.Ok();
        }

        static Result StopSearching(Call c)
        {
            var me = c.account.details.id;
            if (CheckSearch(c, GroupGameState.Searching, out var g) is Result fail)
                return fail;
            (g.gameState, g.participants) = (GroupGameState.Idle, new long[0]);
            c.state.AddGroupEvent(g, GroupEventType.GroupGameStopSearching, me, new { user = c.state.GroupUserJson(me) });
            return Api.Ok();
        }

        static Result Question(Call c, GroupGameRound round, GroupGameTurn turn, Func<string, Result> output) =>
            output(Api.crypto.Encrypt(round.questions[turn.answers.Count].ToString(Formatting.None), c.account.lastDeviceId));

        static Result StartGame(Call c)
        {
            var category = c.Body<StartGameApiInput>().category;
            var s = c.state;
            var me = c.account.details;
            if (InGame(c, out var g, out var game) is Result fail)
                return fail;
            var side = game.Side(g.id);
            var mine = game.rounds.Select(r => game.Turn(r, side)).Where(t => t?.userId == me.id).ToList();
            if (!side.users.Contains(me.id) || !game.categories.Contains(category))
                return NoRound();
            if (mine.Count >= s.data.groupGames.turnsPerUser || mine.Any(t => !t.finished))
                return Api.Fail(ApiResultCode.Full, "تو همه نوبتهای خودت رو بازی کردی");
            if (me.coins < s.data.groupGames.startGameCoins)
                return Api.Fail(ApiResultCode.GeneralError, "سکه کافی نداری");
            me.coins -= s.data.groupGames.startGameCoins;
            var round = game.rounds.FirstOrDefault(r => r.category == category && game.Turn(r, side) == null) ?? s.AddGroupGameRound(game, category);
            var turn = new GroupGameTurn { userId = me.id, key = State.RandomString(16) };
            if (side == game.first)
                round.first = turn;
            else
                round.second = turn;
            s.PushToGroup(game.first.groupId, "GroupGameUpdated");
            s.PushToGroup(game.second.groupId, "GroupGameUpdated");
            return Question(c, round, turn, q => Api.Ok(new StartGameApiOutput { encryptedGameJson = q, roundId = round.id, uniqueKey = turn.key }));
        }

        static Result MyTurn(Call c, long roundId, out GroupGame game, out GroupGameRound round, out GroupGameTurn turn)
        {
            round = null;
            turn = null;
            if (InGame(c, out var g, out game) is Result fail)
                return fail;
            round = game.rounds.FirstOrDefault(r => r.id == roundId);
            turn = round == null ? null : game.Turn(round, game.Side(g.id));
            return turn?.userId == c.account.details.id ? null : NoRound();
        }

        static Result ConfirmStartGame(Call c)
        {
            if (MyTurn(c, c.Body<ConfirmStartGameApiInput>().roundId, out _, out _, out var turn) is Result fail)
                return fail;
            turn.confirmed = true;
            return Api.Ok();
        }

        static Result PlayGame(Call c)
        {
            var input = c.Body<PlayGameApiInput>();
            var s = c.state;
            if (MyTurn(c, input.roundId, out var game, out var round, out var turn) is Result fail)
                return fail;
            if (turn.finished)
                return Api.Ok(new PlayApiOutput { finished = true });
            if (string.IsNullOrEmpty(input.uniqueKey) || input.uniqueKey == turn.key)
            {
                GroupGameAnswer answer;
                try
                {
                    answer = Api.json.Deserialize<GroupGameAnswer>(Api.crypto.Decrypt(input.encryptedAnswerJson, c.account.lastDeviceId)) ?? new GroupGameAnswer();
                }
                catch (Exception)
                {
                    answer = new GroupGameAnswer();
                }
                turn.answers.Add(answer);
                turn.key = State.RandomString(16);
                turn.finished = turn.answers.Count >= round.questions.Length;
                s.PushToGroup(game.first.groupId, "GroupGameUpdated");
                s.PushToGroup(game.second.groupId, "GroupGameUpdated");
            }
            if (turn.finished)
            {
                s.EndGroupGameIfOver(game);
                return Api.Ok(new PlayApiOutput { finished = true });
            }
            return Question(c, round, turn, q => Api.Ok(new PlayApiOutput { encryptedGameJson = q, uniqueKey = turn.key }));
        }

        static Result GetTurnDetails(Call c)
        {
            var s = c.state;
            var g = GroupsEndpoints.MyGroup(c);
            if (g == null)
                return GroupsEndpoints.NotInGroup();
            long roundId = long.Parse(c.Query("roundId")), userId = long.Parse(c.Query("userId"));
            var game = s.groupGames.FirstOrDefault(x => x.Side(g.id) != null && x.rounds.Any(r => r.id == roundId));
            var round = game?.rounds.First(r => r.id == roundId);
            var turn = round == null ? null : new[] { round.first, round.second }.FirstOrDefault(t => t?.userId == userId);
            if (turn == null)
                return NoRound();
            if (!turn.finished || game.endDate == null && userId != c.account.details.id && !(round.first?.finished == true && round.second?.finished == true))
                return Api.Fail(ApiResultCode.PermissionNotAllowed, "برای دیدن نتیجه این نوبت باید هر دو طرف بازی کنند");
            return Api.Ok(new TurnDetailsApiOutput
            {
                answersJson = Api.json.Serialize(turn.answers),
                gamesJson = new JArray(round.questions.Take(turn.answers.Count)).ToString(Formatting.None)
            });
        }

        static Result GetGameHistories(Call c)
        {
            var g = GroupsEndpoints.MyGroup(c);
            if (g == null)
                return GroupsEndpoints.NotInGroup();
            c.state.ActiveGroupGame(g);
            return Api.Ok(c.state.groupGames.Where(x => x.endDate != null && x.Side(g.id) != null).OrderBy(x => x.endDate)
                .Select(x => History(c.state, x)).ToArray());
        }

        static Result GetGameHistory(Call c)
        {
            var g = GroupsEndpoints.MyGroup(c);
            if (g == null)
                return GroupsEndpoints.NotInGroup();
            var id = long.Parse(c.Query("gameId"));
            var game = c.state.groupGames.FirstOrDefault(x => x.id == id && x.Side(g.id) != null);
            return game == null ? NoGame() : Api.Ok(GameApi(c.state, game));
        }
    }
}
