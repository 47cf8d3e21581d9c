/*
 * Bundles the game data in one object: account, friends, games and chats, requests, daily rewards,
 * report counts, settings and the modified dates of several data sets.
 */
using Sysavan.Domain.Enums;
using Sysavan.Services.Models.Startup.GameData;
using System;
using System.Collections.Generic;

namespace Sysavan.Services.Models.Startup
{
    public class GameDataServiceOutput
    {
        /// <summary>
        /// Internal, so only code in this assembly can read or replace the account details.
        /// </summary>
        internal AccountDetailsServiceModel accountDetails { get; set; }
        public Category[] allowedSubmitQuestions { get; set; }
        /// <summary>
        /// Nullable, so there may be no current reward day.
        /// </summary>
        public int? dailyRewardDay { get; set; }
        public IEnumerable<DailyRewardServiceModel> dailyRewards { get; set; }
        public List<GameRequestServiceModel> friendlyGameRequests { get; set; }
        public List<FriendServiceModel> friends { get; set; }
        public GameChatServiceModel[] gameChats { get; set; }
        public GameServiceModel[] games { get; set; }      
        /// <summary>
        /// groupId and hasGroup are set independently, and nothing in this class keeps them in
        /// step.
        /// </summary>
        public long? groupId { get; set; }
        public bool hasGroup { get; set; }
        public DateTime levelsModifiedDate { get; set; }
        public long[] notFoundGameIds { get; set; }
        public NotSeenReportCountServiceModel notSeenReportCount { get; set; }
        public SettingsServiceModel settings { get; set; }
        public DateTime? settingsModifiedDate { get; set; }
        public DateTime shopsModifiedDate { get; set; }
    }
}
