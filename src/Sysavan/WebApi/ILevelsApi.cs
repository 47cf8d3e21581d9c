/*
 * Declares one coroutine call that fetches the level list as an array of LevelApiModel.
 */
using System.Collections;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Levels;

namespace Sysavan.WebApi
{
    public interface ILevelsApi
    {
        IEnumerator GetAll(System.Action<HttpResponse<LevelApiModel[]>> callback);
    }
}
