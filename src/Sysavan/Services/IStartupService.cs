/*
 * Loads startup data and game data, and GetGameData sends the known modification dates. The
 * gameData property is settable, and gameDataChanged passes two GameDataServiceOutput values to
 * its listeners.
 */
using System;
using System.Collections;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Startup;
using Sysavan.WebApi.Models.Startup;

namespace Sysavan.Services
{
    public interface IStartupService
    {
        event Action<GameDataServiceOutput, GameDataServiceOutput> gameDataChanged;
        GameDataServiceOutput gameData { get; set; }
        IEnumerator GetGameData(GameModifiedDate[] gameModifiedDates, Action<ServiceResponse<GameDataServiceOutput>> callback);
        IEnumerator GetStartupData(Action<ServiceResponse<StartupDataServiceOutput>> callback);
    }
}
