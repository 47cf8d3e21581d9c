/*
 * Declares coroutine calls for informative games: adding and reporting send an input model and get
 * back only a status, while fetching returns an array of games.
 */
using System.Collections;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Contents;

namespace Sysavan.WebApi
{
    public interface IContentApi
    {
        IEnumerator AddInformativeGame(AddInformativeGameApiInput input, System.Action<HttpResponse> callback);
        IEnumerator ReportInformativeGame(ReportInformativeGameApiInput input, System.Action<HttpResponse> callback);
        IEnumerator GetInformativeGames(System.Action<HttpResponse<InformativeGameApiOutput[]>> callback);
    }
}
