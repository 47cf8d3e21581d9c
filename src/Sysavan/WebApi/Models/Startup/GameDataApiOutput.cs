/*
 * Plain data holder with no behavior that bundles account details, friends, games, chats, rewards,
 * settings and several timestamps into one object. The nullable members can report absence
 * separately from zero or a default date. levelsModifiedDate and shopsModifiedDate always hold a
 * value, which is DateTime.MinValue when unset.
 */
using Sysavan.Domain.Enums;
using Sysavan.WebApi.Models.Games;
using Sysavan.WebApi.Models.Startup.GameData;
using System;
using System.Collections.Generic;

namespace Sysavan.WebApi.Models.Startup
{
    public class GameDataApiOutput
    {
        public AccountDetailsApiModel accountDetails { get; set; }
        public Category[] allowedSubmitQuestions { get; set; }
        public int? dailyRewardDay { get; set; }
        public List<DailyRewardApiModel> dailyRewards { get; set; }
        public List<GameRequestApiModel> friendlyGameRequests { get; set; }
        public List<FriendApiModel> friends { get; set; }
        public GameChatApiModel[] gameChats { get; set; }
        public GameApiModel[] games { get; set; }
        /// <summary>
        /// Nothing here keeps groupId and hasGroup in agreement, because each is set independently.
        /// </summary>
        public long? groupId { get; set; }
        public bool hasGroup { get; set; }
        public DateTime levelsModifiedDate { get; set; }
        public long[] notFoundGameIds { get; set; }
        public NotSeenReportCountApiModel notSeenReportCount { get; set; }
        public SettingsApiModel settings { get; set; }
        public DateTime? settingsModifiedDate { get; set; }
        public DateTime shopsModifiedDate { get; set; }
    }
}
