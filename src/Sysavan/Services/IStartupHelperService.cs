/*
 * Fetches game data as an array of models, optionally invalidating questions marked as seen.
 * Exposes flags for pending data, consecutive errors and skipping, plus a reset for the error
 * counter.
 */
using System;
using System.Collections;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Startup.GameData;

namespace Sysavan.Services
{
    public interface IStartupHelperService
    {
        bool isAnyPendingGameData { get; }
        bool isConsecutiveGameDataErrorOccurred { get; }
        bool isSkippingGameData { get; set; }
        IEnumerator GetGameData(bool invalidateQuestionsMarkedAsSeen, Action<ServiceResponse<GameServiceModel[]>> callback);
        void ResetConsecutiveGameDataErrorCounter();
    }
}
