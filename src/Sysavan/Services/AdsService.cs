/*
 * Tracks ad viewing by reporting watched ads to the ads API and recording the last watch time in
 * one persisted AdsWatchedTime entity that all methods share. The constructor loads or creates
 * that entity, MarkAdAsSeen and Tapsell stamp it with server time after a successful API call, and
 * ClearCache blanks it. Each API method checks reachability first and reports its result only
 * through the callback.
 */
using System;
using System.Collections;
using System.Linq;
using Sysavan.DataAccess;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Ads;
using Sysavan.Services.Models.Startup;
using Sysavan.WebApi;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Ads;

namespace Sysavan.Services
{
    public class AdsService : IAdsService
    {
        private readonly IAdsApi _adsApi;
        private readonly InternetReachabilityChecker _internetReachabilityChecker;
        private readonly IRepository _repository;
        private readonly IServiceResponseHandler _serviceResponseHandler;
        /// <summary>
        /// This is the single stored record loaded or created in the constructor, so it is never
        /// null afterwards, which adsWatchedTime relies on.
        /// </summary>
        private Sysavan.Domain.Ads.AdsWatchedTime _adsWatchedTime;

        public DateTime? adsWatchedTime => _adsWatchedTime.time;

        /// <summary>
        /// Set only from a successful MarkAdAsSeen response and kept in memory only.
        /// </summary>
        public DateTime? nextAdValidTime { get; set; }

        public AdsService(IAdsApi adsApi,
            IServiceResponseHandler serviceResponseHandler,
            InternetReachabilityChecker internetReachabilityChecker,
            IRepository repository)
        {
            _adsApi = adsApi;
            _serviceResponseHandler = serviceResponseHandler;
            _internetReachabilityChecker = internetReachabilityChecker;
            _repository = repository;

            // Only the first stored record is used. When none exists, a fresh one is inserted so
            // that later Update calls have a row to change.
            _adsWatchedTime = _repository.GetAll<Sysavan.Domain.Ads.AdsWatchedTime>().FirstOrDefault();
            if (_adsWatchedTime == null)
            {
                _adsWatchedTime = new Sysavan.Domain.Ads.AdsWatchedTime();
                repository.Insert(_adsWatchedTime);
            }
        }

        public void ClearCache()
        {
            // The entityId is carried over so that Update overwrites the existing row with a blank
            // record instead of leaving the old time stored.
            var entityId = _adsWatchedTime.entityId;
            _adsWatchedTime = new Sysavan.Domain.Ads.AdsWatchedTime();
            _adsWatchedTime.entityId = entityId;
            _repository.Update(_adsWatchedTime);
        }

        public IEnumerator MarkAdAsSeen(Action<ServiceResponse<MarkAdAsSeenServiceOutput>> callback)
        {
            // When offline, the callback fires at once with an unreachable-internet response and
            // no API call is made.
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse<MarkAdAsSeenServiceOutput>().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _adsApi.MarkAdAsSeen(apiResponse =>
            {
                MarkAdAsSeenServiceOutput output = null;
                // On failure, output stays null and only the handler's response reaches the
                // callback.
                if (apiResponse.isSucceeded)
                {
                    output = new MarkAdAsSeenServiceOutput
                    {
                        nextValidTime = apiResponse.payload.nextValidTime
                    };

                    nextAdValidTime = output.nextValidTime;
                    // The time is saved before the callback runs, so the callback already sees the
                    // new value.
                    _adsWatchedTime.time = ServerTime.now;
                    _repository.Update(_adsWatchedTime);
                }

                callback(_serviceResponseHandler.Handle(apiResponse, output));
            });
        }

        public IEnumerator Tapsell(string suggestionId, Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _adsApi.Tapsell(suggestionId, apiResponse =>
            {
                if (apiResponse.isSucceeded)
                {
                    _adsWatchedTime.time = ServerTime.now;
                    _repository.Update(_adsWatchedTime);
                }

                callback(_serviceResponseHandler.Handle(apiResponse));
            });
        }
    }
}
