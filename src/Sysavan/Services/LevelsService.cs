/*
 * Provides the experience capacity for each level, caching the table in the repository and
 * refetching it from the levels API only when the startup game data reports a newer modification
 * date than the cached copy. GetAll chooses between cache and network, and Fetch performs the
 * request and maps API entries to LevelDescriptor. The levels property holds whatever GetAll last
 * settled on. GetExperienceCapacity and UpdateCache both read that property, so GetAll has to
 * complete first.
 */
using Sysavan.Domain.Levels;
using Sysavan.DataAccess;
using Sysavan.Services.Infrastructure;
using Sysavan.WebApi;
using Sysavan.WebApi.Infrastructure;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Sysavan.Services
{
    public class LevelsService : ILevelsService
    {
        /// <summary>
        /// Set by GetAll. It is null when no cache row exists and the fetch failed.
        /// </summary>
        public LevelDescriptor[] levels { get; private set; }

        readonly IStartupService _startupService;
        readonly ILevelsApi _levelsApi;
        readonly IServiceResponseHandler _serviceResponseHandler;
        readonly IRepository _repository;
        readonly InternetReachabilityChecker _internetReachabilityChecker;

        /// <summary>
        /// Built lazily from levels on first use and never rebuilt, so it keeps the capacities of
        /// the levels present at that moment.
        /// </summary>
        Dictionary<int, int> _experienceCapacities;

        public LevelsService(
            IStartupService startupService,
            ILevelsApi levelsApi,
            IServiceResponseHandler serviceResponseHandler,
            IRepository repository,
            InternetReachabilityChecker internetReachabilityChecker)
        {
            _startupService = startupService;
            _levelsApi = levelsApi;
            _serviceResponseHandler = serviceResponseHandler;
            _repository = repository;
            _internetReachabilityChecker = internetReachabilityChecker;
        }

        /// <summary>
        /// With every cache row deleted, the next GetAll misses the cache and fetches from the API.
        /// </summary>
        public void ClearCache()
        {
            _repository.DeleteAll<LevelDescriptorsCache>();
        }

        public IEnumerator Fetch(
            Action<ServiceResponse<LevelDescriptor[]>> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse<LevelDescriptor[]>().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _levelsApi.GetAll((apiResponse) =>
            {
                LevelDescriptor[] result = null;
                if (apiResponse.payload != null)
                {
                    // Each API entry's id becomes the level number, paired with its capacity.
                    result = apiResponse.payload.Select((l) =>
                    new LevelDescriptor()
                    {
                        level = l.id,
                        capacity = l.capacity
                    }).ToArray();
                }
                callback(_serviceResponseHandler.Handle(apiResponse, result));
            });
        }

        public IEnumerator GetAll(
            Action<ServiceResponse<LevelDescriptor[]>> callback)
        {
            var modifiedDate = _startupService.gameData.levelsModifiedDate;
            var cache = _repository.GetAll<LevelDescriptorsCache>().FirstOrDefault();
            // The cache is reused when its date is equal to or later than the startup date. A row
            // dated exactly at levelsModifiedDate is used without any request.
            if (cache != null && cache.modifiedDate >= modifiedDate)
            {
                levels = cache.levels;
                callback(ServiceResponse<LevelDescriptor[]>.CreateSucceededResponse(cache.levels));
                yield break;
            }

            ServiceResponse<LevelDescriptor[]> response = null;
            // Yielding Fetch makes this coroutine wait for it, and the captured response is read
            // only after that.
            yield return Fetch((r) => response = r);

            // Only a successful response that the handler has not already handled is written to
            // the cache. Any other result leaves the stored row as it was.
            if (!response.isHandled && response.isSucceeded)
            {
                if (cache == null)
                {
                    cache = new LevelDescriptorsCache()
                    {
                        modifiedDate = modifiedDate,
                        levels = response.output
                    };
                    cache = _repository.Insert(cache);
                }
                else
                {
                    cache.modifiedDate = modifiedDate;
                    cache.levels = response.output;
                    _repository.Update(cache);
                }
            }

            // After a failed refresh, levels falls back to the older cached levels if a row
            // exists, or to null if none does. The callback still receives the failed response.
            levels = cache?.levels;
            callback(response);
        }

        public int GetExperienceCapacity(int level)
        {
            if (_experienceCapacities == null)
            {
                _experienceCapacities = levels.ToDictionary(key => key.level, element => element.capacity);
            }

            // A level missing from the map throws KeyNotFoundException.
            return _experienceCapacities[level];
        }

        /// <summary>
        /// Writes the in-memory levels back into the existing row and keeps its modified date, so a
        /// later GetAll still treats the row as current. Without a row it does nothing.
        /// </summary>
        public void UpdateCache()
        {
            var cache = _repository.GetAll<LevelDescriptorsCache>().FirstOrDefault();
            if (cache == null)
            {
                return;
            }
            cache.levels = levels;
            _repository.Update(cache);
        }
    }
}
