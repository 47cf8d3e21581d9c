/*
 * Maps each persisted entity type to a storage backend and to the entity name its records are kept
 * under. The constructor indexes the supplied store services by their concrete runtime type.
 * Configure then pairs every registered entity type with one of those services through
 * CreateConfig. Callers such as the repository fetch a Config by entity type and use its name and
 * service for every read and write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sysavan.Core.StoreData;
using Sysavan.Domain;
using Sysavan.Domain.Ads;
using Sysavan.Domain.Genuines;
using Sysavan.Domain.Games;
using Sysavan.Domain.Levels;
using Sysavan.Domain.OneTimeRuns;
using Sysavan.Domain.PendingRequests;
using Sysavan.Domain.Reviews;
using Sysavan.Domain.Settings;
using Sysavan.Domain.Shops;

namespace Sysavan.DataAccess
{
    public class DataAccessConfiguration
    {
        /// <summary>
        /// Keyed by exact entity type, so a type not registered in Configure has no entry, and
        /// neither does a subclass of a registered one.
        /// </summary>
        public Dictionary<Type, Config> configurations;

        private readonly Dictionary<Type, IStoreDataService> _storeDataServices;

        public DataAccessConfiguration(List<IStoreDataService> storeDataServices)
        {
            // Keys are concrete runtime types, so a lookup in CreateConfig succeeds only when a
            // service's actual class matches T. Two services of the same class make ToDictionary
            // throw.
            _storeDataServices = storeDataServices.ToDictionary(s => s.GetType(), s => s);

            configurations = new Dictionary<Type, Config>();
            // Must run after both dictionaries exist, because CreateConfig reads
            // _storeDataServices and Configure writes into configurations.
            Configure();
        }

        public Config GetConfig(Type entityType)
        {
            // Throws KeyNotFoundException for a type that Configure did not register.
            return configurations[entityType];
        }

        public Config GetConfig<T>()
        {
            return configurations[typeof(T)];
        }

        private void Configure()
        {
            configurations[typeof(OAuthTokens)] = CreateConfig<PlayerPrefStoreDataService>($"{nameof(OAuthTokens)}");
            configurations[typeof(ShopCache)] = CreateConfig<PlayerPrefStoreDataService>(nameof(ShopCache));
            configurations[typeof(LevelDescriptorsCache)] = CreateConfig<PlayerPrefStoreDataService>($"{nameof(LevelDescriptorsCache)}");
            configurations[typeof(Game)] = CreateConfig<FileStoreDataService>(nameof(Game));
            configurations[typeof(PendingRequest)] = CreateConfig<FileStoreDataService>(nameof(PendingRequest));
            configurations[typeof(ReviewStatus)] = CreateConfig<PlayerPrefStoreDataService>(nameof(ReviewStatus));
            configurations[typeof(GeneralSettings)] = CreateConfig<PlayerPrefStoreDataService>(nameof(GeneralSettings));
            configurations[typeof(GameChatClearDate)] = CreateConfig<PlayerPrefStoreDataService>(nameof(GameChatClearDate));
            configurations[typeof(OneTimeRun)] = CreateConfig<PlayerPrefStoreDataService>(nameof(OneTimeRun));
            configurations[typeof(AdsWatchedTime)] = CreateConfig<PlayerPrefStoreDataService>(nameof(AdsWatchedTime));
            configurations[typeof(TutorialCache)] = CreateConfig<PlayerPrefStoreDataService>(nameof(TutorialCache));
            configurations[typeof(DeviceId)] = CreateConfig<FileStoreDataService>(nameof(DeviceId));
            configurations[typeof(GroupGameAnswerCache)] = CreateConfig<FileStoreDataService>(nameof(GroupGameAnswerCache));
        }

        Config CreateConfig<T>(string name) where T : IStoreDataService
        {
            // If no service of type T was passed to the constructor, this lookup throws and the
            // whole construction fails.
            return new Config(name, _storeDataServices[typeof(T)]);
        }

        public class Config
        {
            public string entityName { get; }
            public IStoreDataService storeDataService { get; }

            internal Config(string entityName, IStoreDataService storeDataService)
            {
                this.entityName = entityName;
                this.storeDataService = storeDataService;
            }
        }
    }
}
