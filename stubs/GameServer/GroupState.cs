// Stand-in for the game's server: its group and group-game tables, and the pushes to the group hub.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sysavan.Domain.Enums;
using Sysavan.Services.Models.GroupGames;
using Sysavan.WebApi.Models.Groups;

namespace GameServer
{
    public partial class Data
    {
        public GroupSettings groups;
        public GroupGameSettings groupGames;
    }

    public class GroupSettings
    {
        public int capacity, minLevelToCreate, minLevelToDonate, donationCapacity, donatingExperience, chatSize, pageSize, nearbyCount, randomCount;
    }

    public class GroupGameSettings
    {
        public int gameDurationHours, startGameCoins, coinRewardForWinning, coinRewardForTying, coinRewardForLosing;
        public int questionsPerTurn, turnsPerUser, categoriesPerGame;
        public int[] participantNumbers;
    }

    public class Group
    {
        public long id, searcherId;
        public string uniqueId, title, description;
        public int badge, minLevelToJoin, minScoreToJoin, wins;
        public GroupJoiningState joiningState;
        public Province? province;
        public List<GroupMember> members = new List<GroupMember>();
        public List<GroupEvent> events = new List<GroupEvent>();
        public GroupGameState gameState;
        public long[] participants = new long[0];
        public GroupGame game;

        public GroupMember Member(long userId) => members.FirstOrDefault(m => m.id == userId);
    }

    public class GroupMember
    {
        public long id;
        public GroupRole role;
        public int donate;
        public bool ready = true;
    }

    public class GroupEvent
    {
        public long id, userId;
        public GroupEventType type;
        public DateTime createdDate;
        public JObject chat;
        public HashSet<long> reporters = new HashSet<long>();

        public GroupEventApiOutput ToApi() =>
            new GroupEventApiOutput { id = id, chatType = type, createdDate = createdDate, chat = chat.ToString(Formatting.None) };
    }

    public class GroupGame
    {
        public long id;
        public DateTime startDate;
        public DateTime? endDate;
        public Category[] categories;
        public GroupGameSide first, second;
        public List<GroupGameRound> rounds = new List<GroupGameRound>();

        public GroupGameSide Side(long groupId) => first.groupId == groupId ? first : second.groupId == groupId ? second : null;
        public GroupGameSide Other(GroupGameSide side) => side == first ? second : first;
        public GroupGameTurn Turn(GroupGameRound round, GroupGameSide side) => side == first ? round.first : round.second;
    }

    public class GroupGameSide
    {
        public long groupId;
        public string title;
        public int badge, points;
        public long[] users;
    }

    public class GroupGameRound
    {
        public long id;
        public int index;
        public Category category;
        public JToken[] questions;
        public GroupGameTurn first, second;
    }

    public class GroupGameTurn
    {
        public long userId;
        public string key;
        public bool confirmed, finished;
        public List<GroupGameAnswer> answers = new List<GroupGameAnswer>();

        public int stars => answers.Count(a => a.rightAnswered);
    }

    public partial class State
    {
        public Dictionary<long, Group> groups = new Dictionary<long, Group>();
        public List<GroupGame> groupGames = new List<GroupGame>();
        public Dictionary<string, long> groupHubConnections = new Dictionary<string, long>();
        public Dictionary<long, int> groupGameStars = new Dictionary<long, int>(), donations = new Dictionary<long, int>();
        public IHubContext<GroupHub> groupHub;
        long _lastGroupId = 100, _lastGroupEventId, _lastGroupGameId, _lastGroupGameRoundId;

        public Group GroupOfUser(long userId) => groups.Values.FirstOrDefault(g => g.Member(userId) != null);

        public int GroupScore(Group g) => g.members.Sum(m => accounts[m.id].details.score);

        public int OnlineMemberCount(Group g) => groupHubConnections.Values.Distinct().Count(id => g.Member(id) != null);

        public static string GroupHubName(long groupId) => "group-" + groupId;

        public void PushToGroup(long groupId, string method, params object[] args) =>
            groupHub?.Clients.Group(GroupHubName(groupId)).SendCoreAsync(method, args);

        public Group CreateGroup(Account leader, int badge, string title, string description, GroupJoiningState joiningState,
                                 int minLevelToJoin, int minScoreToJoin, Province? province)
        {
            var g = new Group
            {
                id = ++_lastGroupId, uniqueId = RandomString(8).ToUpperInvariant(), badge = badge, title = title, description = description,
                joiningState = joiningState, minLevelToJoin = minLevelToJoin, minScoreToJoin = minScoreToJoin, province = province
            };
            groups[g.id] = g;
            AddGroupMember(g, leader.details.id, GroupRole.Leader);
            return g;
        }

        public void AddGroupMember(Group g, long userId, GroupRole role)
        {
            g.members.Add(new GroupMember { id = userId, role = role });
            foreach (var connection in groupHubConnections.Where(p => p.Value == userId))
                groupHub?.Groups.AddToGroupAsync(connection.Key, GroupHubName(g.id));
            PushToGroup(g.id, "MemberCountChanges", g.members.Count);
            PushToGroup(g.id, "OnlineMemberCountChanges", OnlineMemberCount(g));
        }

        public void RemoveGroupMember(Group g, long userId)
        {
            g.members.RemoveAll(m => m.id == userId);
            foreach (var connection in groupHubConnections.Where(p => p.Value == userId))
                groupHub?.Groups.RemoveFromGroupAsync(connection.Key, GroupHubName(g.id));
            if (g.members.Count == 0)
            {
                DeleteGroup(g, null);
                return;
            }
            PushToGroup(g.id, "MemberCountChanges", g.members.Count);
            PushToGroup(g.id, "OnlineMemberCountChanges", OnlineMemberCount(g));
        }

        public void DeleteGroup(Group g, string message)
        {
            groups.Remove(g.id);
            if (message != null)
                PushToGroup(g.id, "GroupDeleted", message);
        }

        public object GroupUserJson(long userId) => new { id = userId, displayName = accounts[userId].details.displayName };

        public GroupEvent AddGroupEvent(Group g, GroupEventType type, long userId, object chat)
        {
            var e = new GroupEvent { id = ++_lastGroupEventId, type = type, userId = userId, createdDate = Now, chat = JObject.FromObject(chat) };
            g.events.Add(e);
            if (g.events.Count > data.groups.chatSize)
                g.events.RemoveAt(0);
            PushToGroup(g.id, "NewMessage", e.ToApi());
            return e;
        }

        public void RemoveGroupEvent(Group g, GroupEvent e)
        {
            g.events.Remove(e);
            PushToGroup(g.id, "MessageDeleted", e.id);
        }

        public GroupGame CreateGroupGame(Group a, Group b)
        {
            var set = data.groupGames;
            var game = new GroupGame
            {
                id = ++_lastGroupGameId, startDate = Now,
                categories = data.questions.Keys.OrderBy(_ => Random.Shared.Next()).Take(set.categoriesPerGame).OrderBy(k => k).ToArray(),
                first = new GroupGameSide { groupId = a.id, title = a.title, badge = a.badge, users = a.participants },
                second = new GroupGameSide { groupId = b.id, title = b.title, badge = b.badge, users = b.participants }
            };
            groupGames.Add(game);
            foreach (var g in new[] { a, b })
            {
                g.gameState = GroupGameState.HasGame;
                g.game = game;
                AddGroupEvent(g, GroupEventType.GroupGameStarted, g.searcherId, new { user = GroupUserJson(g.searcherId) });
                PushToGroup(g.id, "GroupGameUpdated");
            }
            return game;
        }

        public GroupGameRound AddGroupGameRound(GroupGame game, Category category)
        {
            var round = new GroupGameRound
            {
                id = ++_lastGroupGameRoundId, index = game.rounds.Count, category = category,
                questions = Enumerable.Repeat(data.questions[category].OrderBy(_ => Random.Shared.Next()), data.groupGames.questionsPerTurn)
                    .SelectMany(q => q).Take(data.groupGames.questionsPerTurn).ToArray()
            };
            game.rounds.Add(round);
            return round;
        }

        public int GroupGamePoints(GroupGame game, GroupGameSide side) =>
            game.endDate != null ? side.points : game.rounds.GroupBy(r => r.category)
                .Sum(c => c.Select(r => game.Turn(r, side)).Where(t => t?.finished == true).Select(t => t.stars).DefaultIfEmpty(0).Max());

        public GroupGame ActiveGroupGame(Group g) => g.game != null && !EndGroupGameIfOver(g.game) ? g.game : null;

        public bool EndGroupGameIfOver(GroupGame game)
        {
            var turns = data.groupGames.turnsPerUser;
            var allPlayed = new[] { game.first, game.second }.All(side => side.users.All(u =>
                game.rounds.Count(r => game.Turn(r, side) is GroupGameTurn t && t.userId == u && t.finished) >= turns));
            if (game.endDate != null || Now < game.startDate.AddHours(data.groupGames.gameDurationHours) && !allPlayed)
                return game.endDate != null;
            EndGroupGame(game);
            return true;
        }

        public void EndGroupGame(GroupGame game)
        {
            var set = data.groupGames;
            game.first.points = GroupGamePoints(game, game.first);
            game.second.points = GroupGamePoints(game, game.second);
            game.endDate = Now;
            foreach (var side in new[] { game.first, game.second })
            {
                var other = game.Other(side);
                var reward = side.points > other.points ? set.coinRewardForWinning : side.points < other.points ? set.coinRewardForLosing : set.coinRewardForTying;
                foreach (var userId in side.users)
                {
                    var stars = game.rounds.Select(r => game.Turn(r, side)).Where(t => t?.userId == userId && t.finished).Sum(t => t.stars);
                    groupGameStars[userId] = groupGameStars.GetValueOrDefault(userId) + stars;
                    accounts[userId].details.coins += stars * reward;
                    GameHub.PushToUser(this, userId, "UserDetailsUpdated", UserDetails(userId));
                }
                if (!groups.TryGetValue(side.groupId, out var g))
                    continue;
                if (side.points > other.points)
                    g.wins++;
                side.title = g.title;
                side.badge = g.badge;
                g.gameState = GroupGameState.Idle;
                g.game = null;
                g.participants = new long[0];
                PushToGroup(g.id, "GroupGameUpdated");
            }
        }
    }
}
