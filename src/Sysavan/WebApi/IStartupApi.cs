/*
 * Declares the two startup coroutine calls: startup data is requested per market id, and game data
 * with an input model.
 */
using System.Collections;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Startup;

namespace Sysavan.WebApi
{
    public interface IStartupApi
    {
        IEnumerator GetGameData(GameDataApiInput input, System.Action<HttpResponse<GameDataApiOutput>> callback);
        IEnumerator GetStartupData(int marketId, System.Action<HttpResponse<StartupDataApiOutput>> callback);
    }
}
