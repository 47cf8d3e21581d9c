/*
 * Registers the application's services in the Zenject container. Most are single shared instances
 * bound to an interface, a few are components that each get a new GameObject, and HTTP requests
 * get a fresh instance per injection. Zenject resolves dependencies only after every binding is
 * installed, so the order of Bind calls here does not change what gets injected.
 * InstallModuleBindings runs last and supplies the market service implementation.
 */
using Sysavan.AvatarTest;
using Sysavan.Core.Json;
using Sysavan.Core.Securtiy;
using Sysavan.Core.StoreData;
using Sysavan.DataAccess;
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.HomePage;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Presentation.Settings;
using Sysavan.Presentation.Startup;
using Sysavan.Presentation.WebSocket;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Markets;
using Sysavan.Services.Markets.Myket;
using Sysavan.WebApi;
using Sysavan.WebApi.Infrastructure;
using Zenject;

namespace Sysavan.Presentation.Installers
{
    /// <summary>
    /// As a MonoInstaller this is a MonoBehaviour, so its bindings apply only when it is listed in
    /// a Zenject context's installers in a scene or prefab.
    /// </summary>
    public class ServicesInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            // AsSingle gives every consumer in this container the same instance. Without NonLazy,
            // that instance is created the first time something resolves it.
            Container.Bind<IJsonService>().To<JsonService>().AsSingle();
            Container.Bind<IUrlService>().To<UrlService>().AsSingle();
            Container.Bind<ICryptographyService>().To<CryptographyService>().AsSingle();
            // BindInterfacesAndSelfTo makes this type injectable both by its concrete type and by
            // every interface it implements. That also lets Zenject's lifecycle interfaces, such
            // as IInitializable or ITickable, reach it if it implements them.
            Container.BindInterfacesAndSelfTo<RequestPreprocessorService>().AsSingle();

            // Two implementations are registered under the same IStoreDataService contract,
            // file-based first and PlayerPrefs-based second.
            Container.Bind<IStoreDataService>().To<FileStoreDataService>().AsSingle();
            Container.Bind<IStoreDataService>().To<PlayerPrefStoreDataService>().AsSingle();
            Container.Bind<IRepository>().To<Repository>().AsSingle();
            Container.Bind<DataAccessConfiguration>().AsSingle();

            // FromNewComponentOnNewGameObject creates a dedicated GameObject holding this
            // component on first resolve. As a result, it gets Unity callbacks like any scene
            // object.
            Container.Bind<ServiceRunner>().FromNewComponentOnNewGameObject().AsSingle();
            Container.Bind<LogErrorHandler>().FromNewComponentOnNewGameObject().AsSingle();

            // AsTransient creates a separate HttpRequest for each consumer, so no two consumers
            // hold the same request object.
            Container.Bind<IHttpRequest>().To<HttpRequest>().AsTransient();
            Container.Bind<IHttpResponseHandler>().To<HttpResponseHandler>().AsSingle();
            Container.Bind<IServiceResponseHandler>().To<ServiceResponseHandler>().AsSingle();
            // Each feature is registered as an Api and Service pair, both shared singletons under
            // their interfaces. New features follow the same pattern.
            Container.Bind<IStartupApi>().To<StartupApi>().AsSingle();
            Container.Bind<IStartupService>().To<StartupService>().AsSingle();
            Container.Bind<IAccountApi>().To<AccountApi>().AsSingle();
            Container.Bind<IAccountService>().To<AccountService>().AsSingle();
            Container.Bind<IAdsApi>().To<AdsApi>().AsSingle();
            Container.Bind<IAdsService>().To<AdsService>().AsSingle();
            Container.Bind<INewsApi>().To<NewsApi>().AsSingle();
            Container.Bind<INewsService>().To<NewsService>().AsSingle();
            Container.Bind<IUsersApi>().To<UsersApi>().AsSingle();
            Container.Bind<IUsersService>().To<UsersService>().AsSingle();
            Container.Bind<ISupportApi>().To<SupportApi>().AsSingle();
            Container.Bind<ISupportService>().To<SupportService>().AsSingle();
            Container.Bind<IContentApi>().To<ContentApi>().AsSingle();
            Container.Bind<IContentService>().To<ContentService>().AsSingle();
            Container.Bind<IShopsApi>().To<ShopsApi>().AsSingle();
            Container.Bind<IShopsService>().To<ShopsService>().AsSingle();
            Container.Bind<IMarketApi>().To<MarketApi>().AsSingle();
            Container.Bind<IPingApi>().To<PingApi>().AsSingle();
            Container.Bind<IPingService>().To<PingService>().AsSingle();
            Container.Bind<IGameApi>().To<GameApi>().AsSingle();
            Container.Bind<IGameService>().To<GameService>().AsSingle();
            Container.Bind<IGroupApi>().To<GroupApi>().AsSingle();
            Container.Bind<IGroupService>().To<GroupService>().AsSingle();
            Container.Bind<IGroupGameApi>().To<GroupGameApi>().AsSingle();
            Container.Bind<IGroupGameService>().To<GroupGameService>().AsSingle();
            Container.Bind<IGenuineApi>().To<GenuineApi>().AsSingle();
            Container.Bind<IGenuineService>().To<GenuineService>().AsSingle();
            Container.Bind<IDailyRewardsApi>().To<DailyRewardsApi>().AsSingle();
            Container.Bind<IDailyRewardsService>().To<DailyRewardsService>().AsSingle();
            Container.Bind<ILevelsApi>().To<LevelsApi>().AsSingle();
            Container.Bind<ILevelsService>().To<LevelsService>().AsSingle();
            Container.Bind<IQuestionDeserializer>().To<QuestionDeserializer>().AsSingle();
            Container.Bind<IGroupEventsService>().To<GroupEventsService>().AsSingle();
            Container.Bind<ITutorialService>().To<TutorialService>().AsSingle();
            Container.Bind<IGameHelperService>().To<GameHelperService>().AsSingle();
            Container.Bind<IStartupHelperService>().To<StartupHelperService>().AsSingle();
            // Binding the concrete type to itself is equivalent to
            // Bind<InternetReachabilityChecker>().AsSingle().
            Container.Bind<InternetReachabilityChecker>().To<InternetReachabilityChecker>().AsSingle();
            Container.Bind<IPendingRequestService>().To<PendingRequestService>().AsSingle();
            Container.Bind<IApplicationService>().To<ApplicationService>().AsSingle();
            Container.BindInterfacesAndSelfTo<ResponsePreprocessorService>().AsSingle();
            Container.Bind<IUserTokenService>().To<UserTokenService>().AsSingle();
            Container.Bind<IOneTimeRunService>().To<OneTimeRunService>().AsSingle();
            Container.Bind<IGameHub>().To<GameHub>().AsSingle();
            Container.Bind<IGroupHub>().To<GroupHub>().AsSingle();
            // Lives on its own GameObject so it receives Unity's per-frame callbacks.
            Container.Bind<MainThreadDispatcher>().FromNewComponentOnNewGameObject().AsSingle();
            Container.Bind<HubCloseHandler>().AsSingle();
            Container.Bind<GameHubBinder>().AsSingle();
            Container.Bind<GroupHubBinder>().AsSingle();

            // Singleton classes
            Container.Bind<IFriendHelperService>().To<FriendHelperService>().AsSingle();
            Container.Bind<AvatarService>().AsSingle();
            Container.Bind<IEnergyService>().To<EnergyService>().AsSingle();
            Container.Bind<IMessagingService>().To<MessagingService>().AsSingle();
            // Created as a component on its own GameObject so that Unity starts its Start
            // coroutine. As a single instance, every consumer enqueues into the same queue.
            Container.Bind<DialogBoxQueue>().FromNewComponentOnNewGameObject().AsSingle();
            Container.Bind<SettingsService>().AsSingle();
            Container.Bind<ILeagueApi>().To<LeagueApi>().AsSingle();
            Container.Bind<ILeagueService>().To<LeagueService>().AsSingle();
            // Runs after all the fixed bindings above.
            InstallModuleBindings();
        }

        private void InstallModuleBindings()
        {
            // The market implementation is chosen here. Replacing MyketMarketService with another
            // IMarketService component changes the store used wherever IMarketService is injected.
            Container.Bind<IMarketService>().To<MyketMarketService>().FromNewComponentOnNewGameObject().AsSingle();
        }
    }
}
