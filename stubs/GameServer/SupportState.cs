// Stand-in for the game's server: support reports, ratings and user-submitted questions, with the hooks an operator (or a test) uses to answer them.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Sysavan.Domain.Enums;
using Sysavan.WebApi.Models.Contents;
using Sysavan.WebApi.Models.Startup.GameData;
using Sysavan.WebApi.Models.Support;

namespace GameServer
{
    public class Report
    {
        public long id, userId;
        public ReportType type;
        public string description, reply;
        public DateTime createdDate;
        public bool replySeen;
    }

    public class InformativeGame
    {
        public long userId;
        public InformativeGameApiOutput game;
    }

    public partial class State
    {
        public List<Report> reports = new List<Report>();
        public List<(long userId, RateApiInput rate)> ratings = new List<(long, RateApiInput)>();
        public List<InformativeGame> informativeGames = new List<InformativeGame>();
        long _lastReportId, _lastInformativeGameId;

        public Report AddReport(long userId, ReportType type, string description)
        {
            var report = new Report { id = ++_lastReportId, userId = userId, type = type, description = description, createdDate = Now };
            reports.Add(report);
            return report;
        }

        public bool ReplyToReport(long reportId, string reply)
        {
            lock (this)
            {
                var report = reports.FirstOrDefault(r => r.id == reportId);
                if (report == null)
                    return false;
                report.reply = reply;
                report.replySeen = false;
                GameHub.PushToUser(this, report.userId, "ReportReplied", (int)report.type);
                return true;
            }
        }

        public NotSeenReportCountApiModel NotSeenReportCount(long userId)
        {
            int Count(ReportType type) => reports.Count(r => r.userId == userId && r.type == type && r.reply != null && !r.replySeen);
            return new NotSeenReportCountApiModel
            {
                content = Count(ReportType.Content), bug = Count(ReportType.Bug), suggestNewFeature = Count(ReportType.SuggestNewFeature),
                criticism = Count(ReportType.Criticism), payment = Count(ReportType.Payment)
            };
        }

        public InformativeGameApiOutput AddInformativeGame(long userId, AddInformativeGameApiInput input)
        {
            var game = new InformativeGameApiOutput
            {
                id = ++_lastInformativeGameId, category = input.category, question = input.question, answerKey = input.answerKey,
                choiceA = input.choiceA, choiceB = input.choiceB, choiceC = input.choiceC, choiceD = input.choiceD, state = VerificationState.Pending
            };
            informativeGames.Add(new InformativeGame { userId = userId, game = game });
            return game;
        }

        public bool ReviewInformativeGame(long id, bool accepted, string rejectReason = null)
        {
            lock (this)
            {
                var entry = informativeGames.FirstOrDefault(g => g.game.id == id && g.game.state == VerificationState.Pending);
                if (entry == null)
                    return false;
                var game = entry.game;
                game.state = accepted ? VerificationState.Accepted : VerificationState.Rejected;
                game.rejectReason = accepted ? null : rejectReason;
                if (!accepted)
                    return true;
                accounts[entry.userId].details.coins += data.settings.accepetedQuestionCoinsReward;
                GameHub.PushToUser(this, entry.userId, "UserDetailsUpdated", UserDetails(entry.userId));
                if (!data.questions.TryGetValue(game.category, out var questions))
                    data.questions[game.category] = questions = new JArray();
                questions.Add(JObject.FromObject(new
                {
                    id = data.questions.Values.SelectMany(q => q).Max(q => (int?)q["id"] ?? 0) + 1, time = 20, game.question,
                    game.choiceA, game.choiceB, game.choiceC, game.choiceD, answerKey = (int)game.answerKey
                }));
                return true;
            }
        }
    }
}
