/*
 * One day's reward. coins and energies are nullable, so either can be absent.
 */
namespace Sysavan.Services.Models.Startup.GameData
{
    public class DailyRewardServiceModel
    {
        public int? coins { get; set; }
        public int day { get; set; }
        public int? energies { get; set; }
    }
}
