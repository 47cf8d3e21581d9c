/*
 * A day's reward: the day number with optional coin and energy amounts.
 */
namespace Sysavan.WebApi.Models.Startup.GameData
{
    public class DailyRewardApiModel
    {
        public int? coins { get; set; }
        public int day { get; set; }
        public int? energies { get; set; }
    }
}
