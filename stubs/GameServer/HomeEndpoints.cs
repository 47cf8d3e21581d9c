// Stand-in for the game's server: daily rewards, invite codes, friends, chat and notification settings, news, question reports.
using System;
using System.Collections.Generic;
using System.Linq;
using Sysavan.Domain.Enums;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Account;
using Sysavan.WebApi.Models.Contents;
using Sysavan.WebApi.Models.Startup;
using Sysavan.WebApi.Models.Startup.GameData;

namespace GameServer
{
    public static class HomeEndpoints
    {
        // The pictures a real server keeps (news images): a blank 1x1 PNG for each path (missing art).
        public static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAQAAAC1HAwCAAAAC0lEQVR42mNkYAAAAAYAAjCB0C8AAAAASUVORK5CYII=");

        public static void Map(Api api)
        {
            api.Post("Rewards/ClaimDailyReward", ClaimDailyReward);
            api.Get("Account/GetInviteCode", GetInviteCode);
            api.Post("Account/RedeemInviterCode", RedeemInviterCode);
            api.Post("Account/SetNotificationToken", c => Set(() => c.account.details.notificationToken = c.Body<NotificationTokenApiInput>().token));
            api.Post("Account/EnableChat", c => Set(() => c.account.details.chatEnabled = c.Body<EnableChatApiInput>().chatEnabled));
            api.Post("Account/AddFriend", AddFriend);
            api.Post("Account/RemoveFriend", c => c.account.friends.Remove(c.Body<FriendApiInput>().userId)
                ? Api.Ok() : Api.Fail(ApiResultCode.NotFound, "این کاربر در لیست دوستات نیست"));
            api.Get("News/GetNews", GetNews);
            api.Post("Contents/ReportInformativeGame", ReportInformativeGame);
        }

        static Result Set(Action set)
        {
            set();
            return Api.Ok();
        }

        public static GameDataApiOutput FillGameData(Call c, GameDataApiOutput output)
        {
            var s = c.state;
            var me = c.account.details.id;
            s.UpdateEnergies(c.account.details);
            GamesEndpoints.ResetFriendlyGameCount(s, c.account);
            output.dailyRewardDay = DailyRewardDay(c.state, c.account);
            output.gameChats = s.matches.Where(m => m.Value.unread.GetValueOrDefault(me) > 0)
                .Select(m => new GameChatApiModel { gameId = m.Key, count = m.Value.unread[me] }).ToArray();
            return output;
        }

        public static int? DailyRewardDay(State s, Account account)
        {
            var today = State.Now.Date;
            if (account.dailyRewardDate == today)
                return null;
            return account.dailyRewardDate == today.AddDays(-1) ? account.dailyRewardDay % s.data.dailyRewards.Count + 1 : 1;
        }

        static Result ClaimDailyReward(Call c)
        {
            var day = DailyRewardDay(c.state, c.account);
            var reward = c.state.data.dailyRewards.FirstOrDefault(r => r.day == day);
            if (reward == null)
                return Api.Fail(ApiResultCode.AlreadyDone, "جایزه امروز رو گرفتی");
            c.account.details.coins += reward.coins ?? 0;
            c.account.details.energies += reward.energies ?? 0;
            c.account.dailyRewardDate = State.Now.Date;
            c.account.dailyRewardDay = day.Value;
            return Api.Ok();
        }

        static Result GetInviteCode(Call c)
        {
            while (c.account.inviteCode == null)
            {
                var code = State.RandomString(6).ToUpperInvariant();
                if (c.state.accounts.Values.All(a => a.inviteCode != code))
                    c.account.inviteCode = code;
            }
            return Api.Ok(new InviteCodeApiOutput { code = c.account.inviteCode });
        }

        static Result RedeemInviterCode(Call c)
        {
            var s = c.state;
            var code = c.Body<CodeApiInput>().code?.Trim().ToUpperInvariant();
            var inviter = s.accounts.Values.FirstOrDefault(a => a.inviteCode != null && a.inviteCode == code);
            if (inviter == null)
                return Api.Fail(ApiResultCode.NotFound, "کد دعوت نامعتبره");
            if (inviter == c.account || c.account.redeemedInviterCode)
                return Api.Fail(ApiResultCode.PermissionNotAllowed, "استفاده از این کد دعوت ممکن نیست");
            var reward = s.data.settings.inviteCoinsReward;
            c.account.redeemedInviterCode = true;
            c.account.details.coins += reward;
            inviter.details.coins += reward;
            GameHub.PushToUser(s, inviter.details.id, "UserDetailsUpdated", s.UserDetails(inviter.details.id));
            return Api.Ok();
        }

        static Result AddFriend(Call c)
        {
            var id = c.Body<FriendApiInput>().userId;
            var friend = c.state.accounts.GetValueOrDefault(id)?.details;
            if (friend == null || id == c.account.details.id)
                return Api.Fail(ApiResultCode.NotFound, "کاربر پیدا نشد");
            if (!c.account.friends.Contains(id))
            {
                if (c.account.friends.Count >= c.state.data.match.maxFriends)
                    return Api.Fail(ApiResultCode.GeneralError, "بیشتر از این نمیتونی به لیست دوستات اضافه کنی");
                c.account.friends.Add(id);
            }
            return Api.Ok(new FriendApiModel
            {
                id = friend.id, displayName = friend.displayName, avatarPartIds = friend.avatarPartIds, level = friend.level, score = friend.score
            });
        }

        static Result GetNews(Call c)
        {
            c.account.details.newsLastSeenDate = State.Now;
            c.account.details.notSeenNewsCount = 0;
            return Api.Ok(c.state.data.news.OrderByDescending(n => n.modifiedDate).ToArray());
        }

        static Result ReportInformativeGame(Call c)
        {
            var input = c.Body<ReportInformativeGameApiInput>();
            var known = c.state.data.questions.Where(q => (int)q.Key < 20).SelectMany(q => q.Value).Any(q => (int?)q["id"] == input.id);
            if (!known)
                return Api.Fail(ApiResultCode.NotFound, "سوال پیدا نشد");
            c.state.questionReports.Add((c.account.details.id, input));
            return Api.Ok();
        }
    }
}
