/*
 * Exposes the daily reward schedule and the current reward day from the startup game data. It also
 * claims the day's reward through the API after an internet reachability check.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Startup.GameData;
using Sysavan.WebApi;

namespace Sysavan.Services
{
    public class DailyRewardsService : IDailyRewardsService
    {
        private readonly IDailyRewardsApi _dailyRewardsApi;
        private readonly InternetReachabilityChecker _internetReachabilityChecker;
        private readonly IServiceResponseHandler _serviceResponseHandler;
        private readonly IStartupService _startupService;

        /// <summary>
        /// Read from the startup game data on every access, so it always reflects whatever gameData
        /// currently holds.
        /// </summary>
        public int? day => _startupService.gameData.dailyRewardDay;
        public IEnumerable<DailyRewardServiceModel> rewards => _startupService.gameData.dailyRewards;

        public DailyRewardsService(IStartupService startupService, IDailyRewardsApi dailyRewardsApi,
            InternetReachabilityChecker internetReachabilityChecker,
            IServiceResponseHandler serviceResponseHandler)
        {
            _startupService = startupService;
            _dailyRewardsApi = dailyRewardsApi;
            _internetReachabilityChecker = internetReachabilityChecker;
            _serviceResponseHandler = serviceResponseHandler;
        }

        public IEnumerator Claim(System.Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            // The callback gets only the handler's response; day and rewards are not changed here.
            yield return _dailyRewardsApi.Claim(apiResponse =>
            {
                callback(_serviceResponseHandler.Handle(apiResponse));
            });
        }

        public DailyRewardServiceModel GetCurrentDailyReward()
        {
            // Without a current day there is no reward, so null is returned.
            if (!day.HasValue)
            {
                return null;
            }

            // Returns null when no reward matches the day; SingleOrDefault throws if two rewards
            // share that day.
            return rewards.SingleOrDefault(r => r.day == day.Value);
        }
    }
}
