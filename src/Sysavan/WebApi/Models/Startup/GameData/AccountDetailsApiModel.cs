/*
 * Account snapshot in startup game data: identity and guest status, display and email fields, and
 * coin, energy, experience, level and score values. It also holds chat, notification and tutorial
 * flags, rename and friendly-game counts, owned sticker packs and avatar parts, and several
 * timestamps.
 */
using Sysavan.Domain.Enums;
using System;
using System.Collections.Generic;

namespace Sysavan.WebApi.Models.Startup.GameData
{
    public class AccountDetailsApiModel
    {
        public string avatarPartIds { get; set; }
        public bool chatBlocked { get; set; }
        public bool chatEnabled { get; set; }
        public int coins { get; set; }
        public string displayName { get; set; }
        public string email { get; set; }
        public bool emailConfirmed { get; set; }
        public int energies { get; set; }
        public int experience { get; set; }
        public bool firstGamePlayed { get; set; }
        public int friendlyGameCount { get; set; }
        public FriendlyGameRequest friendlyGameRequest { get; set; }
        public long id { get; set; }
        /// <summary>
        /// Owned avatar parts arrive as one string, while sticker packs come as a list of ids.
        /// </summary>
        public string inventoryOfAvatarPartIds { get; set; }
        public bool isGuest { get; set; }
        public DateTime lastReceivedEnergyDate { get; set; }
        /// <summary>
        /// This date, nextValidAdTime and vipExpirationDate are nullable, unlike
        /// lastReceivedEnergyDate and newsLastSeenDate, which always carry a value.
        /// </summary>
        public DateTime? lastRequestDonationDate { get; set; }
        public int level { get; set; }
        public DateTime newsLastSeenDate { get; set; }
        public DateTime? nextValidAdTime { get; set; }
        public bool notificationEnabled { get; set; }
        public string notificationToken { get; set; }
        public int notSeenNewsCount { get; set; }
        public int renameAbilityCount { get; set; }
        public int score { get; set; }
        public List<int> stickerPacks { get; set; }
        public bool tutorialCompleted { get; set; }
        public DateTime? vipExpirationDate { get; set; }
    }
}
