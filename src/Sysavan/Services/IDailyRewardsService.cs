/*
 * Exposes the daily reward list, a nullable day and a synchronous lookup of the current reward,
 * plus a Claim call that reports through a callback.
 */
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Startup.GameData;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Sysavan.Services
{
    public interface IDailyRewardsService
    {
        int? day { get; }
        IEnumerable<DailyRewardServiceModel> rewards { get; }

        IEnumerator Claim(Action<ServiceResponse> callback);
        DailyRewardServiceModel GetCurrentDailyReward();
    }
}
