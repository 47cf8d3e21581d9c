// Stand-in for the game's server: the Groups controller (groups, chat events, donations, rankings).
using System;
using System.Collections.Generic;
using System.Linq;
using Sysavan.Domain.Enums;
using Sysavan.Services.Models.Groups.Events;
using Sysavan.Services.Models.Messaging;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Groups;

namespace GameServer
{
    public static class GroupsEndpoints
    {
        public static void Map(Api api)
        {
            api.Post("Groups/Create", Create);
            api.Post("Groups/Edit", Edit);
            api.Get("Groups/GetGroupData", c => Api.Ok(MyGroup(c) is Group g ? Data(c.state, g) : null));
            api.Get("Groups/GetDetails", GetDetails);
            api.Get("Groups/GetRandomGroups", GetRandomGroups);
            api.Post("Groups/Search", Search);
            api.Get("Groups/GetTopGroupsOrderedByScore", c => Top(c, false));
            api.Get("Groups/GetTopGroupsOrderedByWin", c => Top(c, true));
            api.Get("Groups/GetNearbyGroupsOrderedByScore", c => Nearby(c, false));
            api.Get("Groups/GetNearbyGroupsOrderedByWin", c => Nearby(c, true));
            api.Post("Groups/Join", Join);
            api.Post("Groups/RequestJoining", RequestJoining);
            api.Post("Groups/SetJoiningResult", SetJoiningResult);
            api.Post("Groups/Leave", Leave);
            api.Post("Groups/Kick", Kick);
            api.Post("Groups/ChangeGroupRole", ChangeGroupRole);
            api.Post("Groups/SendMessage", SendMessage);
            api.Post("Groups/DeleteMessage", DeleteMessage);
            api.Post("Groups/ReportChat", ReportChat);
            api.Post("Groups/RequestDonation", RequestDonation);
            api.Post("Groups/Donate", Donate);
        }

        public static Group MyGroup(Call c) => c.state.GroupOfUser(c.account.details.id);
        public static Result NotInGroup() => Api.Fail(ApiResultCode.YouAreNotInGroup, "عضو هیچ گروهی نیستی");
        public static Result NoPermission() => Api.Fail(ApiResultCode.PermissionNotAllowed, "دسترسی این کار رو نداری");
        static Result NoGroup() => Api.Fail(ApiResultCode.AlreadyDone, "چنین گروهی وجود نداره");
        static Result NoEvent() => Api.Fail(ApiResultCode.AlreadyDone, "این پیام دیگه وجود نداره");
        static Result InAnotherGroup() => Api.Fail(ApiResultCode.YouAreInAnotherGroup, "تو عضو گروه دیگه‌ای هستی");
        static bool IsManager(GroupMember m) => m.role == GroupRole.Leader || m.role == GroupRole.Officer;

        static List<GroupDetailsMemberApiOutput> Members(State s, Group g) =>
            g.members.Select(m => (m, d: s.accounts[m.id].details)).OrderByDescending(p => p.d.score).ThenBy(p => p.m.id)
                .Select((p, i) => new GroupDetailsMemberApiOutput
                {
                    id = p.m.id, displayName = p.d.displayName, avatarPartIds = p.d.avatarPartIds, level = p.d.level, score = p.d.score,
                    role = p.m.role, donate = p.m.donate, rank = i + 1
                }).ToList();

        static GroupDataApiOutput Data(State s, Group g) => new GroupDataApiOutput
        {
            id = g.id, title = g.title, badge = g.badge, score = s.GroupScore(g), onlineMemberCount = s.OnlineMemberCount(g),
            members = Members(s, g), chats = g.events.Select(e => e.ToApi()).ToList()
        };

        static GroupApiOutput Summary(State s, Group g) => new GroupApiOutput
        {
            id = g.id, title = g.title, badge = g.badge, joiningState = g.joiningState, memberCount = g.members.Count, totalScore = s.GroupScore(g)
        };

        static Result Create(Call c)
        {
            var input = c.Body<CreateGroupApiInput>();
            var me = c.account.details;
            var settings = c.state.data.groups;
            if (MyGroup(c) != null)
                return InAnotherGroup();
            if (string.IsNullOrWhiteSpace(input.title))
                return Api.Fail(ApiResultCode.GeneralError, "نام گروه رو وارد کن");
            if (me.level < settings.minLevelToCreate)
                return Api.Fail(ApiResultCode.InsufficientLevel, $"برای ساخت گروه باید سطحت {settings.minLevelToCreate} باشه");
            if (me.coins < c.state.data.settings.creatingGroupCoins)
                return Api.Fail(ApiResultCode.GeneralError, "سکه کافی نداری");
            me.coins -= c.state.data.settings.creatingGroupCoins;
            var g = c.state.CreateGroup(c.account, input.badge, input.title.Trim(), input.description ?? "", input.joiningState,
                input.minLevelToJoin, input.minScoreToJoin, input.province);
            return Api.Ok(new CreateGroupApiOutput { id = g.id, uniqueId = g.uniqueId });
        }

        static Result Edit(Call c)
        {
            var input = c.Body<EditGroupApiInput>();
            var g = MyGroup(c);
            if (g == null)
                return NotInGroup();
            if (!IsManager(g.Member(c.account.details.id)))
                return NoPermission();
            if (string.IsNullOrWhiteSpace(input.title))
                return Api.Fail(ApiResultCode.GeneralError, "عنوان گروه رو وارد کن");
            (g.badge, g.title, g.description, g.joiningState) = (input.badge, input.title.Trim(), input.description ?? "", input.joiningState);
            (g.minLevelToJoin, g.minScoreToJoin, g.province) = (input.minLevelToJoin, input.minScoreToJoin, input.province);
            c.state.PushToGroup(g.id, "GroupEdited", input);
            return Api.Ok();
        }

        static Result GetDetails(Call c)
        {
            if (!c.state.groups.TryGetValue(long.Parse(c.Query("groupId")), out var g))
                return NoGroup();
            return Api.Ok(new GroupDetailsApiOutput
            {
                id = g.id, uniqueId = g.uniqueId, title = g.title, description = g.description, badge = g.badge, joiningState = g.joiningState,
                minLevelToJoin = g.minLevelToJoin, minScoreToJoin = g.minScoreToJoin, province = g.province,
                totalScore = c.state.GroupScore(g), wins = g.wins, members = Members(c.state, g)
            });
        }

        static bool CanJoin(State s, Group g, Account a) =>
            g.joiningState != GroupJoiningState.Close && g.members.Count < s.data.groups.capacity &&
            a.details.level >= g.minLevelToJoin && a.details.score >= g.minScoreToJoin;

        static Result GetRandomGroups(Call c)
        {
            var mine = MyGroup(c);
            return Api.Ok(c.state.groups.Values.Where(g => g != mine && CanJoin(c.state, g, c.account)).OrderBy(_ => Random.Shared.Next())
                .Take(c.state.data.groups.randomCount).Select(g => Summary(c.state, g)).ToArray());
        }

        static Result Search(Call c)
        {
            var input = c.Body<SearchGroupApiInput>();
            var s = c.state;
            var title = input.title?.Trim();
            return Api.Ok(s.groups.Values.Where(g =>
                    (string.IsNullOrEmpty(title) || g.title.Contains(title, StringComparison.OrdinalIgnoreCase) || g.uniqueId == title.ToUpperInvariant()) &&
                    (!input.canJoin || CanJoin(s, g, c.account)) && (input.province == null || g.province == input.province) &&
                    g.members.Count >= (input.minMemberCount ?? 0) && g.members.Count <= (input.maxMemberCount ?? int.MaxValue) &&
                    s.GroupScore(g) >= (input.minScore ?? int.MinValue) && s.GroupScore(g) <= (input.maxScore ?? int.MaxValue))
                .OrderByDescending(g => s.GroupScore(g)).Take(s.data.groups.pageSize).Select(g => Summary(s, g)).ToArray());
        }

        static List<GroupsByScoreApiOutput> Ranking(State s, bool byWins) =>
            s.groups.Values.OrderByDescending(g => byWins ? g.wins : s.GroupScore(g)).ThenByDescending(g => byWins ? s.GroupScore(g) : g.wins)
                .ThenBy(g => g.id).Select((g, i) => new GroupsByScoreApiOutput
                {
                    id = g.id, title = g.title, badge = g.badge, memberCount = g.members.Count, totalScore = s.GroupScore(g), wins = g.wins, rank = i + 1
                }).ToList();

        static Result Top(Call c, bool byWins)
        {
            var size = c.state.data.groups.pageSize;
            return Api.Ok(Ranking(c.state, byWins).Skip((int.Parse(c.Query("Page") ?? "1") - 1) * size).Take(size).ToArray());
        }

        static Result Nearby(Call c, bool byWins)
        {
            var ranking = Ranking(c.state, byWins);
            var index = MyGroup(c) is Group g ? ranking.FindIndex(r => r.id == g.id) : -1;
            var n = c.state.data.groups.nearbyCount;
            return Api.Ok(index < 0 ? new GroupsByScoreApiOutput[0] : ranking.Skip(Math.Max(0, index - n)).Take(2 * n + 1).ToArray());
        }

        static Result CheckJoining(Call c, long groupId, GroupJoiningState state, out Group g)
        {
            var me = c.account.details;
            if (!c.state.groups.TryGetValue(groupId, out g))
                return NoGroup();
            if (MyGroup(c) != null)
                return InAnotherGroup();
            if (g.joiningState != state)
                return Api.Fail(ApiResultCode.InvalidGroupJoiningState, "وضعیت ورود در گروه تغییر کرده");
            if (g.members.Count >= c.state.data.groups.capacity)
                return Api.Fail(ApiResultCode.Full, "ظرفیت این گروه پر شده");
            if (me.level < g.minLevelToJoin)
                return Api.Fail(ApiResultCode.InsufficientLevel, "برای عضویت باید سطحت بالاتر باشه");
            if (me.score < g.minScoreToJoin)
                return Api.Fail(ApiResultCode.InsufficientScore, "برای عضویت باید امتیازت بالاتر باشه");
            return null;
        }

        static Result Join(Call c)
        {
            var me = c.account.details.id;
            if (CheckJoining(c, c.Body<JoinGroupApiInput>().groupId, GroupJoiningState.Open, out var g) is Result fail)
                return fail;
            c.state.AddGroupMember(g, me, GroupRole.Member);
            c.state.AddGroupEvent(g, GroupEventType.Join, me, new { user = c.state.GroupUserJson(me) });
            return Api.Ok(Data(c.state, g));
        }

        static Result RequestJoining(Call c)
        {
            var input = c.Body<RequestJoiningGroupApiInput>();
            var me = c.account.details.id;
            if (CheckJoining(c, input.groupId, GroupJoiningState.RequestOnly, out var g) is Result fail)
                return fail;
            if (g.events.Any(e => e.type == GroupEventType.RequestJoining && e.userId == me))
                return Api.Fail(ApiResultCode.RequestIsPending, "درخواست عضویتت قبلا ارسال شده");
            c.state.AddGroupEvent(g, GroupEventType.RequestJoining, me, new { user = c.state.GroupUserJson(me), message = input.message });
            return Api.Ok();
        }

        static Result SetJoiningResult(Call c)
        {
            var input = c.Body<SetJoinGroupResultApiInput>();
            var s = c.state;
            var g = MyGroup(c);
            if (g == null)
                return NotInGroup();
            var e = g.events.FirstOrDefault(x => x.id == input.groupChatId && x.type == GroupEventType.RequestJoining);
            if (e == null)
                return NoEvent();
            if (!IsManager(g.Member(c.account.details.id)))
                return NoPermission();
            var status = !input.accepted ? GroupJoiningStatus.Rejected
                : g.Member(e.userId) != null ? GroupJoiningStatus.UserIsInGroup
                : s.GroupOfUser(e.userId) != null ? GroupJoiningStatus.UserIsInAnotherGroup : GroupJoiningStatus.Accepted;
            if (status == GroupJoiningStatus.Accepted && g.members.Count >= s.data.groups.capacity)
                return Api.Fail(ApiResultCode.Full, "ظرفیت گروه پر شده");
            s.RemoveGroupEvent(g, e);
            if (status == GroupJoiningStatus.Accepted)
                s.AddGroupMember(g, e.userId, GroupRole.Member);
            s.AddGroupEvent(g, GroupEventType.JoiningResult, e.userId, new { user = s.GroupUserJson(e.userId), status });
            if (status == GroupJoiningStatus.Accepted)
                GameHub.PushToUser(s, e.userId, "JoinedGroup");
            return Api.Ok();
        }

        static Result Leave(Call c)
        {
            var me = c.account.details.id;
            var g = MyGroup(c);
            if (g == null)
                return NotInGroup();
            if (g.Member(me).role == GroupRole.Leader && g.members.Count > 1)
                return Api.Fail(ApiResultCode.LeaderCantLeave, "تا زمانی که کاربر دیگه‌ای در گروه باشه مدیر گروه نمی‌تونه از گروه خارج بشه");
            c.state.RemoveGroupMember(g, me);
            if (c.state.groups.ContainsKey(g.id))
                c.state.AddGroupEvent(g, GroupEventType.Left, me, new { user = c.state.GroupUserJson(me) });
            return Api.Ok();
        }

        static Result CheckTarget(Call c, long userId, out Group g, out GroupMember manager, out GroupMember target)
        {
            g = MyGroup(c);
            manager = g?.Member(c.account.details.id);
            target = g?.Member(userId);
            if (g == null)
                return NotInGroup();
            if (target == null)
                return Api.Fail(ApiResultCode.NotFound, "این کاربر دیگه عضو گروه نیست");
            return IsManager(manager) && target.role > manager.role ? null : NoPermission();
        }

        static Result Kick(Call c)
        {
            var userId = c.Body<KickApiInput>().userId;
            if (CheckTarget(c, userId, out var g, out var manager, out _) is Result fail)
                return fail;
            c.state.RemoveGroupMember(g, userId);
            c.state.AddGroupEvent(g, GroupEventType.Kicked, userId,
                new { kickedUser = c.state.GroupUserJson(userId), kickerUser = c.state.GroupUserJson(manager.id) });
            GameHub.PushToUser(c.state, userId, "KickedFromGroup");
            return Api.Ok();
        }

        static Result ChangeGroupRole(Call c)
        {
            var input = c.Body<ChangeGroupRoleApiInput>();
            if (CheckTarget(c, input.userId, out var g, out var manager, out var target) is Result fail)
                return fail;
            if (manager.role != GroupRole.Leader)
                return NoPermission();
            if (input.role == GroupRole.Leader)
                ChangeRole(c.state, g, manager, GroupRole.Officer);
            ChangeRole(c.state, g, target, input.role);
            return Api.Ok();
        }

        static void ChangeRole(State s, Group g, GroupMember m, GroupRole role)
        {
            var old = m.role;
            m.role = role;
            s.AddGroupEvent(g, GroupEventType.ChangedRole, m.id, new
            {
                user = new { id = m.id, displayName = s.accounts[m.id].details.displayName, groupRole = old }, newGroupRole = role, oldGroupRole = old
            });
        }

        static Result SendMessage(Call c)
        {
            var text = c.Body<SendMessageApiInput>()?.message;
            var me = c.account.details;
            var g = MyGroup(c);
            if (g == null)
                return NotInGroup();
            try
            {
                var model = Api.json.Deserialize<MessageModel>(text);
                if (model.type == MessageType.Text ? string.IsNullOrWhiteSpace(Api.json.Deserialize<TextModel>(model.value).text)
                    : Api.json.Deserialize<StickerModel>(model.value) == null)
                    throw new FormatException();
            }
            catch (Exception)
            {
                return Api.Fail(ApiResultCode.SendMessageFailed, "پیام ارسال نشد");
            }
            var e = c.state.AddGroupEvent(g, GroupEventType.Message, me.id, new
            {
                user = new { id = me.id, displayName = me.displayName, avatarPartIds = me.avatarPartIds, groupRole = g.Member(me.id).role, level = me.level },
                message = text
            });
            return Api.Ok(new SendMessageApiOutput { id = e.id });
        }

        static Result DeleteMessage(Call c)
        {
            var id = c.Body<DeleteMessageApiInput>().groupChatId;
            var g = MyGroup(c);
            if (g == null)
                return NotInGroup();
            var e = g.events.FirstOrDefault(x => x.id == id && x.type == GroupEventType.Message);
            if (e == null)
                return NoEvent();
            var me = g.Member(c.account.details.id);
            if (e.userId != me.id && !(IsManager(me) && (g.Member(e.userId)?.role ?? GroupRole.Member) > me.role))
                return NoPermission();
            c.state.RemoveGroupEvent(g, e);
            return Api.Ok();
        }

        static Result ReportChat(Call c)
        {
            var id = c.Body<ReportMessageApiInput>().groupChatId;
            var g = MyGroup(c);
            if (g == null)
                return NotInGroup();
            var e = g.events.FirstOrDefault(x => x.id == id);
            if (e == null)
                return NoEvent();
            if (!e.reporters.Add(c.account.details.id))
                return Api.Fail(ApiResultCode.ChatAlreadyReported, "قبلا گزارش شده");
            Console.WriteLine($"GameServer: group chat {id} of group {g.id} reported by user {c.account.details.id}");
            return Api.Ok();
        }

        static Result RequestDonation(Call c)
        {
            var type = c.Body<RequestDonationApiInput>().donationType;
            var me = c.account.details;
            var s = c.state;
            var g = MyGroup(c);
            if (g == null)
                return NotInGroup();
            if (me.lastRequestDonationDate?.AddMinutes(s.data.settings.requestDonationCooldownMinutes) > State.Now)
                return Api.Fail(ApiResultCode.RequestIsPending, "هنوز نمی‌تونی دوباره درخواست کمک بدی");
            me.lastRequestDonationDate = State.Now;
            var e = s.AddGroupEvent(g, GroupEventType.RequestDonation, me.id, new
            {
                user = new { id = me.id, displayName = me.displayName, groupRole = g.Member(me.id).role },
                donationCapacity = 0, donationType = type, donors = new object[0]
            });
            return Api.Ok(new RequestDonationApiOutput { id = e.id });
        }

        static Result Donate(Call c)
        {
            var id = c.Body<DeleteMessageApiInput>().groupChatId;
            var s = c.state;
            var me = c.account.details;
            var g = MyGroup(c);
            if (g == null)
                return NotInGroup();
            var e = g.events.FirstOrDefault(x => x.id == id && x.type == GroupEventType.RequestDonation);
            if (e == null)
                return NoEvent();
            var donors = (Newtonsoft.Json.Linq.JArray)e.chat["donors"];
            var coins = (GroupDonationType)(int)e.chat["donationType"] == GroupDonationType.Coin;
            var amount = coins ? s.data.settings.donatingCoinAmount : s.data.settings.donatingEnergyAmount;
            if (e.userId == me.id || donors.Any(d => (long)d["user"]["id"] == me.id))
                return Api.Fail(ApiResultCode.PermissionNotAllowed, "نمی‌تونی دوباره به این درخواست اهدا کنی");
            if (donors.Count >= s.data.groups.donationCapacity)
                return Api.Fail(ApiResultCode.Full, "ظرفیت اهدا پر شده");
            if (me.level < s.data.groups.minLevelToDonate)
                return Api.Fail(ApiResultCode.InsufficientLevel, $"برای اهدا باید سطحت {s.data.groups.minLevelToDonate} باشه");
            if ((coins ? me.coins : s.UpdateEnergies(me)) < amount)
                return Api.Fail(ApiResultCode.GeneralError, coins ? "سکه کافی نداری" : "انرژی کافی نداری");
            var requester = s.accounts[e.userId].details;
            if (coins)
                (me.coins, requester.coins) = (me.coins - amount, requester.coins + amount);
            else
            {
                for (var i = 0; i < amount; i++)
                    s.ConsumeEnergy(me);
                requester.energies = s.UpdateEnergies(requester) + amount;
            }
            s.AddExperience(c.account, s.data.groups.donatingExperience);
            g.Member(me.id).donate += amount;
            s.donations[me.id] = s.donations.GetValueOrDefault(me.id) + amount;
            donors.Add(Newtonsoft.Json.Linq.JObject.FromObject(new { donate = amount, user = s.GroupUserJson(me.id) }));
            e.chat["donationCapacity"] = donors.Count;
            s.PushToGroup(g.id, "Donate", e.ToApi());
            return Api.Ok(new DonateApiOutput { donateAmount = donors.Count, experience = me.experience, level = me.level });
        }
    }
}
