/*
 * Game tuning values from startup data. It holds coin costs for ranked matches, renaming, group
 * creation and category changes, and coin rewards for answers, invites, tutorial completion and
 * accepted questions. It also covers energy capacity and refill timing, donation amounts and
 * cooldown, and coin prizes per period.
 */
namespace Sysavan.WebApi.Models.Startup.GameData
{
    public class SettingsApiModel
    {
        public int accepetedQuestionCoinsReward { get; set; }
        public int changeCategoriesCoins { get; set; }
        public int completingTutorialCoinsReward { get; set; }
        public int creatingGroupCoins { get; set; }
        public int dailyFriendlyGameCount { get; set; }
        public int donatingCoinAmount { get; set; }
        public int donatingEnergyAmount { get; set; }
        public int drawEachTrueAnswerCoinsReward { get; set; }
        /// <summary>
        /// Extra-time and help costs arrive as encrypted strings, unlike the other costs, which are
        /// plain ints.
        /// </summary>
        public string encryptedExtraTimeCoins { get; set; }
        public string encryptedHelpCoins { get; set; }
        public int energyCapacity { get; set; }
        public int inviteCoinsReward { get; set; }
        public int loseEachTrueAnswerCoinsReward { get; set; }
        public int minutesToGiveEnergy { get; set; }
        public int rankedMatchCoins { get; set; }
        public int reducingCoinsOnTimeFinished { get; set; }
        public int renameCoins { get; set; }
        public int requestDonationCooldownMinutes { get; set; }
        public int videoSeenEnergiesReward { get; set; }
        /// <summary>
        /// Coin prizes for first to third place, given separately for day, month and week.
        /// </summary>
        public int dayFirstUserCoinReward { get; set; }
        public int daySecondUserCoinReward { get; set; }
        public int dayThirdUserCoinReward { get; set; }
        public int monthFirstUserCoinReward { get; set; }
        public int monthSecondUserCoinReward { get; set; }
        public int monthThirdUserCoinReward { get; set; }
        public int weekFirstUserCoinReward { get; set; }
        public int weekSecondUserCoinReward { get; set; }
        public int weekThirdUserCoinReward { get; set; }
        public int winEachTrueAnswerCoinsReward { get; set; }
    }
}
