// Stand-in for the game's server: matches, chats, friends, rewards, energies, levels and news in its in-memory database.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sysavan.Domain.Enums;
using Sysavan.WebApi.Models.Contents;
using Sysavan.WebApi.Models.Games;
using Sysavan.WebApi.Models.News;
using Sysavan.WebApi.Models.Startup.GameData;

namespace GameServer
{
    public class MatchSettings
    {
        public int rounds, questionsPerRound, categoriesPerRound, turnMinutes, maxFriends, pageSize, nearbyCount;
        public int rightAnswerExperience, winExperience, drawExperience, loseExperience, winScore, drawScore, loseScore;
    }

    public partial class Data
    {
        public MatchSettings match;
    }

    public class Match
    {
        public Dictionary<GameRoundNumber, string> questions = new Dictionary<GameRoundNumber, string>();
        public List<GameChatApiOutput.ChatMessageModel> chat = new List<GameChatApiOutput.ChatMessageModel>();
        public HashSet<long> chatBlockedBy = new HashSet<long>(), chatReportedBy = new HashSet<long>();
        public Dictionary<long, int> unread = new Dictionary<long, int>();
    }

    public partial class Account
    {
        public string inviteCode;
        public bool redeemedInviterCode;
        public DateTime? dailyRewardDate;
        public int dailyRewardDay;
        public DateTime friendlyGameCountDate;
        public HashSet<long> blockedRequesters = new HashSet<long>();
        public List<(DateTime date, int score)> scores = new List<(DateTime, int)>();
    }

    public partial class State
    {
        public Dictionary<long, Match> matches = new Dictionary<long, Match>();
        public Dictionary<string, long> gameHubConnections = new Dictionary<string, long>();
        public List<(long userId, ReportInformativeGameApiInput report)> questionReports = new List<(long, ReportInformativeGameApiInput)>();
        public List<(long userId, long reportedUserId, long gameId)> chatReports = new List<(long, long, long)>();
        public IHubContext<GameHub> gameHub;
        long _lastGameId = 5000;
        DateTime _lastModifiedDate;

        public long NextGameId() => ++_lastGameId;

        public void Touch(GameApiModel g)
        {
            var now = Now;
            _lastModifiedDate = now > _lastModifiedDate ? now : _lastModifiedDate.AddMilliseconds(1);
            g.gameModifiedDate = _lastModifiedDate;
        }

        public static bool IsVip(AccountDetailsApiModel me) => me.vipExpirationDate > Now;

        public Category[] OfferCategories(Category[] except = null)
        {
            var all = data.questions.Where(q => q.Value.Count > 0).Select(q => q.Key).ToList();
            var fresh = all.Except(except ?? new Category[0]).ToList();
            return (fresh.Count >= data.match.categoriesPerRound ? fresh : all)
                .OrderBy(_ => Random.Shared.Next()).Take(data.match.categoriesPerRound).ToArray();
        }

        public string PickQuestions(Category category) =>
            new JArray(data.questions[category].OrderBy(_ => Random.Shared.Next()).Take(data.match.questionsPerRound)).ToString(Formatting.None);

        public int UpdateEnergies(AccountDetailsApiModel me)
        {
            var now = Now;
            int capacity = data.settings.energyCapacity, minutes = data.settings.minutesToGiveEnergy;
            if (me.energies >= capacity)
            {
                me.lastReceivedEnergyDate = now;
                return me.energies;
            }
            if (IsVip(me))
                minutes -= (int)(minutes * 0.25f);
            var elapsed = (now - me.lastReceivedEnergyDate).TotalMinutes;
            var added = (int)(elapsed / minutes);
            if (me.energies + added >= capacity)
            {
                me.energies = capacity;
                me.lastReceivedEnergyDate = now;
            }
            else
            {
                me.energies += added;
                me.lastReceivedEnergyDate = now.AddMinutes(-(elapsed - added * minutes));
            }
            return me.energies;
        }

        public void ConsumeEnergy(AccountDetailsApiModel me)
        {
            if (me.energies >= data.settings.energyCapacity)
                me.lastReceivedEnergyDate = Now;
            me.energies--;
        }

        public void AddExperience(Account account, int amount)
        {
            var me = account.details;
            me.experience += amount;
            var levels = data.levels.ToDictionary(l => l.id, l => l.capacity);
            while (levels.TryGetValue(me.level, out var capacity) && levels.ContainsKey(me.level + 1) && me.experience >= capacity)
            {
                me.experience -= capacity;
                me.level++;
            }
        }

        public object UserDetails(long userId)
        {
            var me = accounts[userId].details;
            return new { coins = me.coins, experience = me.experience, level = me.level, score = me.score };
        }

        public NewsApiOutput AddNews(string title, string description, string imageUrl = null)
        {
            var news = new NewsApiOutput
            {
                id = data.news.Count == 0 ? 1 : data.news.Max(n => n.id) + 1, title = title, description = description,
                imageUrl = imageUrl, modifiedDate = Now
            };
            data.news.Add(news);
            GameHub.PushToAll(this, "News");
            return news;
        }
    }
}
