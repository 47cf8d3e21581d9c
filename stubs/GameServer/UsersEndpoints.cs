// Stand-in for the game's server: the Users controller (rankings, stats, search) and the Leagues controller.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Sysavan.Domain.Enums;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Games;
using Sysavan.WebApi.Models.Leagues;
using Sysavan.WebApi.Models.Users;

namespace GameServer
{
    public static class UsersEndpoints
    {
        public static void Map(Api api)
        {
            api.Get("Users/GetTopUsersOrderedByLevel", c => Top(c, ByLevel));
            api.Get("Users/GetTopUsersOrderedByScore", c => Top(c, ByScore));
            api.Get("Users/GetTopUsersOrderedByDonate", c => Top(c, ByDonate));
            api.Get("Users/GetNearbyUsersOrderedByLevel", c => Nearby(c, ByLevel));
            api.Get("Users/GetNearbyUsersOrderedByScore", c => Nearby(c, ByScore));
            api.Get("Users/GetNearbyUsersOrderedByDonate", c => Nearby(c, ByDonate));
            api.Get("Users/GetUserStats", GetUserStats);
            api.Post("Users/Search", Search);
            api.Get("Leagues/GetDailyTopUsers", c => League(c, (now, back) => (now.Date.AddDays(-back), now.Date.AddDays(1 - back))));
            api.Get("Leagues/GetWeeklyTopUsers", c => League(c, (now, back) =>
            {
                var start = now.Date.AddDays(-(((int)now.DayOfWeek - (int)DayOfWeek.Saturday + 7) % 7) - 7 * back);
                return (start, start.AddDays(7));
            }));
            api.Get("Leagues/GetMonthlyTopUsers", c => League(c, (now, back) =>
            {
                var pc = new PersianCalendar();
                var start = pc.AddMonths(pc.ToDateTime(pc.GetYear(now), pc.GetMonth(now), 1, 0, 0, 0, 0), -back);
                return (start, pc.AddMonths(start, 1));
            }));
        }

        static IEnumerable<Account> ByLevel(State s) => s.accounts.Values.OrderByDescending(a => a.details.level)
            .ThenByDescending(a => a.details.experience).ThenBy(a => a.details.id);

        static IEnumerable<Account> ByScore(State s) => s.accounts.Values.OrderByDescending(a => a.details.score).ThenBy(a => a.details.id);

        static IEnumerable<Account> ByDonate(State s) => s.accounts.Values.OrderByDescending(a => s.donations.GetValueOrDefault(a.details.id))
            .ThenBy(a => a.details.id);

        static UsersByLevelApiOutput[] Rows(State s, IEnumerable<Account> ordered, int skip, int take) =>
            ordered.Select((a, i) => new UsersByLevelApiOutput
            {
                userId = a.details.id, displayName = a.details.displayName, avatarPartIds = a.details.avatarPartIds, level = a.details.level,
                score = a.details.score, donate = s.donations.GetValueOrDefault(a.details.id), rank = i + 1
            }).Skip(skip).Take(take).ToArray();

        static int Page(Call c) => Math.Max(1, int.TryParse(c.Query("Page"), out var page) ? page : 1);

        static Result Top(Call c, Func<State, IEnumerable<Account>> order)
        {
            var size = c.state.data.match.pageSize;
            return Api.Ok(Rows(c.state, order(c.state), (Page(c) - 1) * size, size));
        }

        static Result Nearby(Call c, Func<State, IEnumerable<Account>> order)
        {
            var ordered = order(c.state).ToList();
            int n = c.state.data.match.nearbyCount, mine = ordered.IndexOf(c.account);
            return Api.Ok(Rows(c.state, ordered, Math.Max(0, mine - n), 2 * n + 1));
        }

        static Result GetUserStats(Call c)
        {
            var s = c.state;
            var account = long.TryParse(c.Query("userId"), out var id) ? s.accounts.GetValueOrDefault(id) : null;
            if (account == null)
                return Api.Fail(ApiResultCode.NotFound, "کاربر پیدا نشد");
            var games = s.games.Values.Where(g => g.gameState != GameState.Playing && (g.firstUser.id == id || g.secondUser.id == id)).ToList();
            var results = games.Select(g => g.gameState == GameState.Finished
                ? Math.Sign(GamesEndpoints.Points(g, id) - GamesEndpoints.Points(g, GamesEndpoints.Other(g, id)))
                : (g.gameState == GameState.FirstPlayerTimeIsUp) == (g.firstUser.id == id) ? -1 : 1).ToList();
            var answers = s.games.Values.SelectMany(g => g.gameRounds.Where(t => t.userId == id && t.finished)
                .Select(t => (g.rounds.First(r => r.round == t.round).selectedCategory, g.difficulty, t.gameRoundDetails)))
                .Where(a => a.selectedCategory != null).ToList();
            var group = s.GroupOfUser(id);
            var me = account.details;
            return Api.Ok(new UserStatsApiOutput
            {
                id = id, displayName = me.displayName, avatarPartIds = me.avatarPartIds, level = me.level, score = me.score,
                wins = results.Count(r => r > 0), draws = results.Count(r => r == 0), losses = results.Count(r => r < 0),
                donate = s.donations.GetValueOrDefault(id), groupGameStarCount = s.groupGameStars.GetValueOrDefault(id),
                group = group == null ? null : new UserStatsApiOutput.GroupStatsModel { badge = group.badge, title = group.title },
                details = answers.GroupBy(a => a.selectedCategory.Value).Select(byCategory =>
                {
                    int Count(Func<Difficulty, bool> level, bool right) => byCategory.Where(a => level(a.difficulty))
                        .Sum(a => a.gameRoundDetails.Count(d => (d.rightAnswered == true) == right));
                    Func<Difficulty, bool> easy = d => d == Difficulty.Easy, medium = d => d == Difficulty.Medium, hard = d => d >= Difficulty.Hard;
                    return new UserStatsApiOutput.StatsModel
                    {
                        category = byCategory.Key, easyCorrectAnswers = Count(easy, true), easyIncorrectAnswers = Count(easy, false),
                        mediumCorrectAnswers = Count(medium, true), mediumIncorrectAnswers = Count(medium, false),
                        hardCorrectAnswers = Count(hard, true), hardIncorrectAnswers = Count(hard, false)
                    };
                }).OrderBy(d => d.category).ToArray()
            });
        }

        static Result Search(Call c)
        {
            var q = c.Body<UsersSearchApiInput>() ?? new UsersSearchApiInput();
            var name = q.displayName?.Trim();
            if (string.IsNullOrEmpty(name) && q.userId == null && q.minLevel == null && q.maxLevel == null && q.minScore == null && q.maxScore == null)
                return Api.Fail(ApiResultCode.GeneralError, "نام یا یکی از موارد جستجو را وارد کن");
            return Api.Ok(c.state.accounts.Values.Select(a => a.details)
                .Where(a => (q.userId == null || a.id == q.userId)
                            && (string.IsNullOrEmpty(name) || a.displayName != null && a.displayName.Contains(name, StringComparison.OrdinalIgnoreCase))
                            && (q.minLevel == null || a.level >= q.minLevel) && (q.maxLevel == null || a.level <= q.maxLevel)
                            && (q.minScore == null || a.score >= q.minScore) && (q.maxScore == null || a.score <= q.maxScore))
                .OrderByDescending(a => a.score).Take(c.state.data.match.pageSize)
                .Select(a => new UsersSearchApiOutput { id = a.id, displayName = a.displayName, avatarPartIds = a.avatarPartIds, level = a.level, score = a.score })
                .ToArray());
        }

        static Result League(Call c, Func<DateTime, int, (DateTime start, DateTime end)> period)
        {
            var (start, end) = period(State.Now, Page(c) - 1);
            var rows = c.state.accounts.Values
                .Select(a => (account: a, leagueScore: a.scores.Where(e => e.date >= start && e.date < end).Sum(e => e.score)))
                .Where(r => r.leagueScore > 0).OrderByDescending(r => r.leagueScore).ThenBy(r => r.account.details.id)
                .Select((r, i) => new LeagueApiOutput.UserApiOutput
                {
                    userId = r.account.details.id, displayName = r.account.details.displayName, avatarPartIds = r.account.details.avatarPartIds,
                    level = r.account.details.level, score = r.account.details.score, leagueScore = r.leagueScore, rank = i + 1
                }).ToList();
            return Api.Ok(new LeagueApiOutput
            {
                endDate = end, topUsers = rows.Take(c.state.data.match.pageSize).ToArray(),
                user = rows.FirstOrDefault(r => r.userId == c.account.details.id)
            });
        }
    }
}
