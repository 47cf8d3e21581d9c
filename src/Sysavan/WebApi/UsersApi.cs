/*
 * Wraps the user web calls as iterator-based requests. Once iterated, each method builds a
 * request, yields the result of SendWebRequest and, on resumption, hands the handled response to
 * the callback. Seven methods share the private Get, which resolves the path through IUrlService
 * and forwards query name/value strings. Search instead posts a body serialized by IJsonService.
 * Creating the enumerator sends nothing; only iterating it does.
 */
using System;
using System.Collections;
using Sysavan.Core.Json;
using Sysavan.Domain.Enums;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Users;

namespace Sysavan.WebApi
{
    public class UsersApi : IUsersApi
    {
        private readonly IHttpRequest _httpRequest;
        private readonly IHttpResponseHandler _httpResponseHandler;
        private readonly IJsonService _jsonService;
        private readonly IUrlService _urlService;

        public UsersApi(IHttpRequest httpRequest,
            IUrlService urlService,
            IJsonService jsonService,
            IHttpResponseHandler httpResponseHandler)
        {
            _httpRequest = httpRequest;
            _urlService = urlService;
            _jsonService = jsonService;
            _httpResponseHandler = httpResponseHandler;
        }

        /// <summary>
        /// The nearby calls pass no query strings, so Get receives an empty params array.
        /// </summary>
        public IEnumerator GetNearbyUsersByLevel(Action<HttpResponse<UsersByLevelApiOutput[]>> callback)
        {
            return Get("Users/GetNearbyUsersOrderedByLevel", callback);
        }

        public IEnumerator GetNearbyUsersByScore(Action<HttpResponse<UsersByScoreApiOutput[]>> callback)
        {
            return Get("Users/GetNearbyUsersOrderedByScore", callback);
        }

        public IEnumerator GetNearbyUsersByDonate(Action<HttpResponse<UsersByDonateApiOutput[]>> callback)
        {
            return Get("Users/GetNearbyUsersOrderedByDonate", callback);
        }

        public IEnumerator GetTopUsersByLevel(PageIndex pageIndex, Action<HttpResponse<UsersByLevelApiOutput[]>> callback)
        {
            // Page carries the enum's underlying number, so a PageIndex whose value is 2 is sent
            // as the string "2", not as the member name.
            return Get("Users/GetTopUsersOrderedByLevel", callback, "Page", $"{(int) pageIndex}");
        }

        public IEnumerator GetTopUsersByScore(PageIndex pageIndex, Action<HttpResponse<UsersByScoreApiOutput[]>> callback)
        {
            return Get("Users/GetTopUsersOrderedByScore", callback, "Page", $"{(int) pageIndex}");
        }

        public IEnumerator GetTopUsersByDonate(PageIndex pageIndex, Action<HttpResponse<UsersByDonateApiOutput[]>> callback)
        {
            return Get("Users/GetTopUsersOrderedByDonate", callback, "Page", $"{(int) pageIndex}");
        }

        public IEnumerator GetUserStats(long userId, Action<HttpResponse<UserStatsApiOutput>> callback)
        {
            return Get("Users/GetUserStats", callback, "userId", userId.ToString());
        }

        public IEnumerator Search(UsersSearchApiInput input, Action<HttpResponse<UsersSearchApiOutput[]>> callback)
        {
            // The search criteria travel as a JSON POST body rather than as query strings, which
            // is why this call does not go through Get.
            var request = _httpRequest.Post(_urlService.CreateUrl("Users/Search"), _jsonService.Serialize(input));
            yield return request.SendWebRequest();
            callback(_httpResponseHandler.Handle<UsersSearchApiOutput[]>(request));
        }

        /// <summary>
        /// T is inferred from the callback, so the response is decoded into the type the public
        /// method promises. If iteration stops before the send resumes, the callback never runs.
        /// </summary>
        private IEnumerator Get<T>(string path, Action<HttpResponse<T>> callback, params string[] query)
        {
            var request = _httpRequest.Get(_urlService.CreateUrl(path), query);
            yield return request.SendWebRequest();
            callback(_httpResponseHandler.Handle<T>(request));
        }
    }
}
