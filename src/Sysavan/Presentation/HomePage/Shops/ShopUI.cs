/*
 * Runs the shop page. It builds item groups from the shop service's hard-currency catalogue, shows
 * the account's coins, energies and VIP state, and carries each purchase through to the account. A
 * tap goes to a Buy method, which places an order with the market service. The returned payload
 * and SKU go to PurchaseProduct for the store purchase, server verification and consume. The
 * account is then credited, and one-time items are dropped from both the view and the cached shop.
 * Start launches the Initialize coroutine and binds account change events, which OnDestroy
 * unbinds.
 */
using Sysavan.Core;
using Sysavan.Core.Dialogs;
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Markets;
using Sysavan.Services.Models.Market;
using Sysavan.Services.Models.Startup.GameData;
using GameAnalyticsSDK;
using System;
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using static Sysavan.Domain.Shops.Shop.HardCurrencyShopModel;

namespace Sysavan.Presentation.HomePage.Shops
{
    /// <summary>
    /// A Page whose group prefabs, text fields and VIP sprites are assigned in the scene, while
    /// every service arrives through InjectServices.
    /// </summary>
    public class ShopUI : Page
    {
        public GroupItemView coinPackGroupPrefab;
        public TextMeshProUGUI coinsText;
        public TextMeshProUGUI energiesText;
        public GroupItemView energyPackGroupPrefab;
        public Transform groupViewContainer;
        public GroupItemView oneTimeOfferPackGroupPrefab;
        public GroupItemView stickerPackGroupPrefab;
        public Sprite vipDisabledSprite;
        public Sprite vipEnabledSprite;
        public Image vipImage;
        public GroupItemView vipPackGroupPrefab;
        /// <summary>
        /// Id given to the locally built tutorial coin item; BuyCoinPack checks for it to send that
        /// item to BuyTutorialFreeProduct instead of a market order.
        /// </summary>
        private const int TUTORIAL_FREE_PRODUCT_ID = -1;
        private IAccountService _accountService;
        private IApplicationService _applicationService;
        private IStartupService _startupService;
        private IMarketService _marketService;
        /// <summary>
        /// Kept as a field, unlike the coin, energy and VIP groups, because purchases remove items
        /// from it and destroy it once it is empty.
        /// </summary>
        private GroupItemView _oneTimeOfferPackGroup;
        private ServiceRunner _serviceRunner;
        private IShopsService _shopsService;
        /// <summary>
        /// Kept because a bought sticker pack is removed from this group too, not only one-time
        /// offers.
        /// </summary>
        private GroupItemView _stickerPackGroup;
        private ITutorialService _tutorialService;
        /// <summary>
        /// Set by Open; Awake sets it to Auto, and nothing else in this class reads it.
        /// </summary>
        public ShopViewType shopViewType { get; private set; }
        /// <summary>
        /// Raised at the end of CreateGroupViews, so listeners know the groups, and with them the
        /// tutorial item, now exist.
        /// </summary>
        public event Action onGroupViewsCreated;
        /// <summary>
        /// Returns the button of the first one-time offer item. Coin items come first in that
        /// group, and the tutorial item has arrangement -1. With other one-time coin packs at
        /// arrangements 0 and 2, the stable sort puts it at index 0. Call it only after
        /// onGroupViewsCreated, while the tutorial is incomplete.
        /// </summary>
        public Button GetTutorialFreeProductView()
        {
            return _oneTimeOfferPackGroup.listView.GetView(_oneTimeOfferPackGroup.listView.items[0]).button;
        }

        /// <summary>
        /// Zenject fills these services; the handlers and Start read them all, so injection must
        /// happen before Start runs.
        /// </summary>
        [Inject]
        public void InjectServices
        (
            ServiceRunner serviceRunner,
            IShopsService shopsService,
            IMarketService marketService,
            IAccountService accountService,
            ITutorialService tutorialService,
            IApplicationService applicationService,
            IStartupService startupService
        )
        {
            _serviceRunner = serviceRunner;
            _shopsService = shopsService;
            _marketService = marketService;
            _accountService = accountService;
            _tutorialService = tutorialService;
            _applicationService = applicationService;
            _startupService = startupService;
        }

        /// <summary>
        /// Opens the page through the base class first, then records the requested view type.
        /// </summary>
        public void Open(IPage parent, ShopViewType shopViewType)
        {
            base.Open(parent);
            this.shopViewType = shopViewType;
        }

        /// <summary>
        /// The three account value handlers ignore the old and new values and just redraw all three
        /// displays from the current account data.
        /// </summary>
        private void AccountData_CoinsChanged(int oldValue, int newValue)
        {
            RefreshInventory();
        }

        private void AccountData_EnergiesChanged(int oldValue, int newValue)
        {
            RefreshInventory();
        }

        private void AccountData_VipExpirationDateChanged(DateTime? oldValue, DateTime? newValue)
        {
            RefreshInventory();
        }

        /// <summary>
        /// Fires when the account data object itself changes, so the value events must be attached
        /// to the new object.
        /// </summary>
        private void AccountDataChanged(AccountDetailsServiceModel oldValue, AccountDetailsServiceModel newValue)
        {
            RebindAccountDataEvents();
        }

        /// <summary>
        /// Takes the sequence by ref because Concat returns a new sequence, and the caller's
        /// variable must point to the extended one. The item costs 0, uses the tutorial reward
        /// amount from game settings, and has arrangement -1 so it sorts ahead of ordinary coin
        /// packs.
        /// </summary>
        private void AddTutorialFreeProduct(ref System.Collections.Generic.IEnumerable<CoinModel> oneTimeOfferCoinPacks)
        {
            var hardCurrencyShopCoins = new System.Collections.Generic.List<CoinModel>
            {
                new CoinModel
                {
                    amount = _startupService.gameData.settings.completingTutorialCoinsReward,
                    arrangement = -1,
                    id = TUTORIAL_FREE_PRODUCT_ID,
                    oneTimeOffer = true,
                    pictureId = 0,
                    price = 0
                }
            };
            // Concat is lazy; the small list is captured, so later enumerations, such as the click
            // handler's First lookup, still find the tutorial item.
            oneTimeOfferCoinPacks = oneTimeOfferCoinPacks.Concat(hardCurrencyShopCoins);
        }

        /// <summary>
        /// Opens with no parent and the Auto view type.
        /// </summary>
        private void Awake()
        {
            Open(null, ShopViewType.Auto);
        }

        /// <summary>
        /// The order step runs at high priority. The response is captured by the callback and read
        /// in onFinish once the task ends. PurchaseProduct then handles the store purchase and
        /// verification, and only its callback touches the account.
        /// </summary>
        private void BuyCoinPack(CoinModel coinPack)
        {
            // The tutorial item has no market product, so it is claimed through the account
            // service instead.
            if (coinPack.id == TUTORIAL_FREE_PRODUCT_ID)
            {
                BuyTutorialFreeProduct(coinPack);
                return;
            }
            // Stays null until the order callback runs; onFinish reads it after the task has
            // finished.
            ServiceResponse<OrderServiceOutput> serviceResponse = null;
            _serviceRunner
                .Run(_marketService.Order(coinPack.id, response => { serviceResponse = response; }), false, AsyncTaskPriority.High).onFinish += () =>
                {
                    // A response already dealt with by the runner needs no further action here.
                    if (serviceResponse.isHandled)
                        return true;
                    if (serviceResponse.isSucceeded)
                    {
                        PurchaseProduct(
                            serviceResponse.output.developerPayload,
                            serviceResponse.output.sku,
                            (purchasedAlready) =>
                            {
                                // True when the server says the purchase was verified before. The
                                // account was already credited then, so coins are not added a
                                // second time.
                                if (!purchasedAlready)
                                {
                                    _accountService.data.coins += coinPack.amount;
                                    // A bought one-time pack is removed from the group on screen
                                    // and from the cached shop data, so it doesn't come back when
                                    // the groups are rebuilt.
                                    if (coinPack.oneTimeOffer)
                                    {
                                        var shopItem = _oneTimeOfferPackGroup.listView.items.Find(shopItemModel => shopItemModel.category == ShopItemCategory.CoinsPack && shopItemModel.id == coinPack.id);
                                        RemoveFromOneTimeOfferPackGroup(shopItem);
                                        var coin = _shopsService.shop.hardCurrencyShop.coins.Find(s => s.id == coinPack.id);
                                        _shopsService.shop.hardCurrencyShop.coins.Remove(coin);
                                        _shopsService.UpdateCache();
                                    }
                                }
                                // Analytics are sent whether or not the purchase had been verified
                                // before, with the pack price, a one-time or regular type, and the
                                // pack id.
                                GameAnalytics.NewBusinessEvent("IRR", coinPack.price, coinPack.oneTimeOffer ? "OneTimeOffer_Coin" : "CoinPack", coinPack.id.ToString(), "Shop");
                                GameAnalytics.NewResourceEvent(GAResourceFlowType.GAResourceFlowTypeSource, "Coin", coinPack.amount, "Purchase", "Shop");
                            }
                        );
                        return true;
                    }
                    // Any other failure shows a prompt whose retry starts the whole purchase again
                    // with a new order.
                    _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrCancel).onRetry = () => { BuyCoinPack(coinPack); };
                    return true;
                };
        }

        /// <summary>
        /// Same flow as BuyCoinPack, but it credits energies and has no tutorial case.
        /// </summary>
        private void BuyEnergyPack(EnergyModel energyPack)
        {
            ServiceResponse<OrderServiceOutput> serviceResponse = null;
            _serviceRunner
                .Run(_marketService.Order(energyPack.id, response => { serviceResponse = response; }), false, AsyncTaskPriority.High).onFinish += () =>
                {
                    if (serviceResponse.isHandled)
                        return true;
                    if (serviceResponse.isSucceeded)
                    {
                        PurchaseProduct(
                            serviceResponse.output.developerPayload,
                            serviceResponse.output.sku,
                            (purchasedAlready) =>
                            {
                                if (!purchasedAlready)
                                {
                                    _accountService.data.energies += energyPack.amount;
                                    if (energyPack.oneTimeOffer)
                                    {
                                        var shopItem = _oneTimeOfferPackGroup.listView.items.Find(shopItemModel => shopItemModel.category == ShopItemCategory.EnergyPack && shopItemModel.id == energyPack.id);
                                        RemoveFromOneTimeOfferPackGroup(shopItem);
                                        var energy = _shopsService.shop.hardCurrencyShop.energies.Find(s => s.id == energyPack.id);
                                        _shopsService.shop.hardCurrencyShop.energies.Remove(energy);
                                        _shopsService.UpdateCache();
                                    }
                                }
                                // Only coin purchases also log a resource event; energy purchases
                                // log just the business event.
                                GameAnalytics.NewBusinessEvent("IRR", energyPack.price, energyPack.oneTimeOffer ? "OneTimeOffer_Energy" : "EnergyPack", energyPack.id.ToString(), "Shop");
                            }
                        );
                        return true;
                    }
                    _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrCancel).onRetry = () => { BuyEnergyPack(energyPack); };
                    return true;
                };
        }

        /// <summary>
        /// Same order, purchase and verify flow, but it adds the pack's packId to the account's
        /// sticker packs.
        /// </summary>
        private void BuyStickerPack(StickerPackModel stickerPack)
        {
            ServiceResponse<OrderServiceOutput> serviceResponse = null;
            _serviceRunner
                .Run(_marketService.Order(stickerPack.id, response => { serviceResponse = response; }), false, AsyncTaskPriority.High).onFinish += () =>
                {
                    if (serviceResponse.isHandled)
                        return true;
                    if (serviceResponse.isSucceeded)
                    {
                        PurchaseProduct(
                            serviceResponse.output.developerPayload,
                            serviceResponse.output.sku,
                            (purchasedAlready) =>
                            {
                                if (!purchasedAlready)
                                {
                                    // Sticker packs are removed from the cached shop whether they
                                    // were one-time or not, so a pack is offered only until it is
                                    // bought.
                                    _accountService.data.stickerPacks.Add(stickerPack.packId);
                                    if (stickerPack.oneTimeOffer)
                                    {
                                        var shopItem = _oneTimeOfferPackGroup.listView.items.Find(shopItemModel => shopItemModel.category == ShopItemCategory.StickerPack && shopItemModel.id == stickerPack.id);
                                        RemoveFromOneTimeOfferPackGroup(shopItem);
                                    }
                                    else
                                    {
                                        var shopItem = _stickerPackGroup.listView.items.Find(shopItemModel => shopItemModel.category == ShopItemCategory.StickerPack && shopItemModel.id == stickerPack.id);
                                        _stickerPackGroup.listView.RemoveItem(shopItem);
                                        // The regular sticker group is destroyed once its last
                                        // pack is bought, like the one-time group.
                                        if (_stickerPackGroup.listView.items.Count == 0)
                                            Destroy(_stickerPackGroup.gameObject);
                                    }
                                    var sticker = _shopsService.shop.hardCurrencyShop.stickers.Find(s => s.id == stickerPack.id);
                                    _shopsService.shop.hardCurrencyShop.stickers.Remove(sticker);
                                    _shopsService.UpdateCache();
                                }
                                GameAnalytics.NewBusinessEvent("IRR", stickerPack.price, stickerPack.oneTimeOffer ? "OneTimeOffer_Sticker" : "StickerPack", stickerPack.id.ToString(), "Shop");
                            }
                        );
                        return true;
                    }
                    _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrCancel).onRetry = () => { BuyStickerPack(stickerPack); };
                    return true;
                };
        }

        /// <summary>
        /// Claims the free tutorial coins by completing the tutorial through the account service,
        /// with no market order or verification. On success the amount is added locally and the
        /// item leaves the one-time group. The shop data is left alone because the item was never
        /// in it.
        /// </summary>
        private void BuyTutorialFreeProduct(CoinModel coinPack)
        {
            ServiceResponse serviceResponse = null;

            _serviceRunner
                .Run(_accountService.CompleteTutorial(response => { serviceResponse = response; }), false, AsyncTaskPriority.High).onFinish = () =>
                {
                    if (serviceResponse.isHandled)
                        return true;
                    if (serviceResponse.isSucceeded)
                    {
                        _accountService.data.coins += coinPack.amount;
                        if (coinPack.oneTimeOffer)
                        {
                            var shopItem = _oneTimeOfferPackGroup.listView.items.Find(shopItemModel => shopItemModel.category == ShopItemCategory.CoinsPack && shopItemModel.id == coinPack.id);
                            RemoveFromOneTimeOfferPackGroup(shopItem);
                        }
                        return true;
                    }
                    // Failure offers retry or quit instead of cancel.
                    var prompt = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
                    prompt.onRetry = () =>
                    {
                        // Retry repeats the claim only when the internet was unreachable; any
                        // other error restarts the application.
                        if (serviceResponse.isInternetNotReachable)
                            BuyTutorialFreeProduct(coinPack);
                        else
                            _applicationService.Restart();
                    };
                    prompt.onQuit = _applicationService.Quit;
                    return true;
                };
        }

        /// <summary>
        /// Same flow as the other packs, but it extends the account's VIP expiration date.
        /// </summary>
        private void BuyVipPack(VipModel vipPack)
        {
            ServiceResponse<OrderServiceOutput> serviceResponse = null;
            _serviceRunner
                .Run(_marketService.Order(vipPack.id, response => { serviceResponse = response; }), false, AsyncTaskPriority.High).onFinish += () =>
                {
                    if (serviceResponse.isHandled)
                        return true;
                    if (serviceResponse.isSucceeded)
                    {
                        PurchaseProduct(
                            serviceResponse.output.developerPayload,
                            serviceResponse.output.sku,
                            (purchasedAlready) =>
                            {
                                if (!purchasedAlready)
                                {
                                    // The extension starts from the stored date when there is one,
                                    // otherwise from server time. With a stored date five days
                                    // ahead, a 30-day pack makes it 35 days ahead; with none, 30
                                    // days from now.
                                    _accountService.data.vipExpirationDate = (_accountService.data.vipExpirationDate ?? ServerTime.now).AddDays(vipPack.numberOfDays);
                                    if (vipPack.oneTimeOffer)
                                    {
                                        var shopItem = _oneTimeOfferPackGroup.listView.items.Find(shopItemModel => shopItemModel.category == ShopItemCategory.VipPack && shopItemModel.id == vipPack.id);
                                        RemoveFromOneTimeOfferPackGroup(shopItem);
                                        var vip = _shopsService.shop.hardCurrencyShop.vips.Find(s => s.id == vipPack.id);
                                        _shopsService.shop.hardCurrencyShop.vips.Remove(vip);
                                        _shopsService.UpdateCache();
                                    }
                                }
                                GameAnalytics.NewBusinessEvent("IRR", vipPack.price, vipPack.oneTimeOffer ? "OneTimeOffer_Vip" : "VipPack", vipPack.id.ToString(), "Shop");
                            }
                        );
                        return true;
                    }
                    _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrCancel).onRetry = () => { BuyVipPack(vipPack); };
                    return true;
                };
        }

        /// <summary>
        /// Builds the page's groups in a fixed order: one-time offers, coins, energies, VIP, then
        /// stickers. A group is made only when it has items. Each click handler looks its pack up
        /// by id in a lazy query over the live shop lists, so removals made after a purchase are
        /// seen on the next click.
        /// </summary>
        private void CreateGroupViews()
        {
            // Deferred query: it reads the shop's coin list each time it is enumerated, not once
            // here.
            var oneTimeOfferCoinPacks = _shopsService.shop.hardCurrencyShop.coins.Where(coinPack => coinPack.oneTimeOffer);
            if (!_tutorialService.isTutorialCompleted)
                AddTutorialFreeProduct(ref oneTimeOfferCoinPacks);

            var oneTimeOfferEnergyPacks = _shopsService.shop.hardCurrencyShop.energies.Where(energyPack => energyPack.oneTimeOffer);
            var oneTimeOfferVipPacks = _shopsService.shop.hardCurrencyShop.vips.Where(vipPack => vipPack.oneTimeOffer);
            var oneTimeOfferStickerPacks = _shopsService.shop.hardCurrencyShop.stickers.Where(stickerPack => stickerPack.oneTimeOffer);
            // The one-time group is created when any of the four kinds has at least one offer, the
            // tutorial item included.
            if (oneTimeOfferCoinPacks.Count() > 0 || oneTimeOfferEnergyPacks.Count() > 0 || oneTimeOfferVipPacks.Count() > 0 || oneTimeOfferStickerPacks.Count() > 0)
            {
                // Each kind is sorted by its own arrangement value; the kinds are not sorted
                // against each other.
                var oneTimeOfferCoinPackItems = oneTimeOfferCoinPacks
                    .OrderBy(item => item.arrangement)
                    .Select(coinPack => new ShopItemModel(coinPack.id, amount: coinPack.amount, price: coinPack.price, pictureId: coinPack.pictureId, category: ShopItemCategory.CoinsPack));
                var oneTimeOfferEnergyPackItems = oneTimeOfferEnergyPacks
                    .OrderBy(item => item.arrangement)
                    .Select(energyPack => new ShopItemModel(energyPack.id, amount: energyPack.amount, price: energyPack.price, pictureId: energyPack.pictureId, category: ShopItemCategory.EnergyPack));
                var oneTimeOfferVipPackItems = oneTimeOfferVipPacks
                    .OrderBy(item => item.arrangement)
                    .Select(vipPack => new ShopItemModel(vipPack.id, amount: vipPack.numberOfDays, price: vipPack.price, pictureId: 0, category: ShopItemCategory.VipPack));
                var oneTimeOfferStickerPackItems = oneTimeOfferStickerPacks
                    .OrderBy(item => item.arrangement)
                    .Select(stickerPack => new ShopItemModel(stickerPack.id, amount: 0, price: stickerPack.price, pictureId: stickerPack.packId, category: ShopItemCategory.StickerPack));

                // Coins come first, then energies, VIP and stickers; GetTutorialFreeProductView
                // depends on coins leading.
                var oneTimeOfferShopItemModels = oneTimeOfferCoinPackItems
                    .Concat(oneTimeOfferEnergyPackItems)
                    .Concat(oneTimeOfferVipPackItems)
                    .Concat(oneTimeOfferStickerPackItems)
                    .ToArray();

                _oneTimeOfferPackGroup = Instantiate(oneTimeOfferPackGroupPrefab, groupViewContainer).GetComponent<GroupItemView>();
                _oneTimeOfferPackGroup.Initialize("پیشنهاد استثنائی", oneTimeOfferShopItemModels, shopItem =>
                {
                    // The item's category picks the matching lazy query, and the id finds the pack
                    // model to buy. First throws if the pack is no longer in the live list.
                    switch (shopItem.category)
                    {
                        case ShopItemCategory.CoinsPack:
                            var coinPack = oneTimeOfferCoinPacks.First(c => c.id == shopItem.id);
                            BuyCoinPack(coinPack);
                            break;

                        case ShopItemCategory.EnergyPack:
                            var energyPack = oneTimeOfferEnergyPacks.First(c => c.id == shopItem.id);
                            BuyEnergyPack(energyPack);
                            break;

                        case ShopItemCategory.VipPack:
                            var vipPack = oneTimeOfferVipPacks.First(c => c.id == shopItem.id);
                            BuyVipPack(vipPack);
                            break;

                        case ShopItemCategory.StickerPack:
                            var stickerPack = oneTimeOfferStickerPacks.First(c => c.id == shopItem.id);
                            BuyStickerPack(stickerPack);
                            break;
                    }
                });
            }

            // Regular packs are the ones whose oneTimeOffer flag is false; they stay in the shop
            // after purchase.
            var coinPacks = _shopsService.shop.hardCurrencyShop.coins.Where(coinPack => coinPack.oneTimeOffer == false);
            if (coinPacks.Count() > 0)
            {
                var ui = Instantiate(coinPackGroupPrefab, groupViewContainer).GetComponent<GroupItemView>();
                ui.Initialize("سکه",
                    coinPacks
                        .OrderBy(item => item.arrangement)
                        .Select(c => new ShopItemModel(c.id, amount: c.amount, price: c.price, pictureId: c.pictureId, category: ShopItemCategory.CoinsPack)).ToArray(),
                    shopItem =>
                    {
                        var coinPack = coinPacks.First(c => c.id == shopItem.id);
                        BuyCoinPack(coinPack);
                    }
                );
            }

            var energyPacks = _shopsService.shop.hardCurrencyShop.energies.Where(energyPack => energyPack.oneTimeOffer == false);
            if (energyPacks.Count() > 0)
            {
                var ui = Instantiate(energyPackGroupPrefab, groupViewContainer).GetComponent<GroupItemView>();
                ui.Initialize("انرژی",
                    energyPacks
                        .OrderBy(item => item.arrangement)
                        .Select(c => new ShopItemModel(c.id, amount: c.amount, price: c.price, pictureId: c.pictureId, category: ShopItemCategory.EnergyPack)).ToArray(),
                    shopItem =>
                    {
                        var energyPack = energyPacks.First(c => c.id == shopItem.id);
                        BuyEnergyPack(energyPack);
                    }
                );
            }

            var vipPacks = _shopsService.shop.hardCurrencyShop.vips.Where(vipPack => vipPack.oneTimeOffer == false);
            if (vipPacks.Count() > 0)
            {
                var ui = Instantiate(vipPackGroupPrefab, groupViewContainer).GetComponent<GroupItemView>();
                // The VIP group gets an extra unit label, and each item's amount is its number of
                // days.
                ui.Initialize("حساب ویژه", "روزه",
                    vipPacks
                        .OrderBy(item => item.arrangement)
                        .Select(c => new ShopItemModel(c.id, amount: c.numberOfDays, price: c.price, pictureId: c.pictureId, category: ShopItemCategory.VipPack)).ToArray(),
                    shopItem =>
                    {
                        var vip = vipPacks.First(c => c.id == shopItem.id);
                        BuyVipPack(vip);
                    }
                );
            }
            var stickerPacks = _shopsService.shop.hardCurrencyShop.stickers.Where(stickerPack => stickerPack.oneTimeOffer == false);
            if (stickerPacks.Count() > 0)
            {
                // Sticker items have amount 0 and use packId as their picture id.
                _stickerPackGroup = Instantiate(stickerPackGroupPrefab, groupViewContainer).GetComponent<GroupItemView>();
                _stickerPackGroup.Initialize("استیکر",
                    stickerPacks
                        .OrderBy(item => item.arrangement)
                        .Select(c => new ShopItemModel(c.id, amount: 0, price: c.price, pictureId: c.packId, category: ShopItemCategory.StickerPack)).ToArray(),
                    shopItem =>
                    {
                        var StickerPack = stickerPacks.First(c => c.id == shopItem.id);
                        BuyStickerPack(StickerPack);
                    }
                );
            }

            // Raised after all groups exist, even when no group was created.
            onGroupViewsCreated?.Invoke();
        }

        /// <summary>
        /// Groups are built before the store check, so they appear even if the store can't be
        /// prepared. When the market is not initialized, a progress box stays open until
        /// initialization reports back, and an error message follows on failure.
        /// </summary>
        private IEnumerator Initialize()
        {
            CreateGroupViews();
            if (_marketService.initialized)
                yield break;
            var prgBox = DialogBoxManager.Get<ProgressBox>("Progressbox");
            prgBox.Open();
            // Three-state flag: null while waiting, true on success, false on the error callback.
            bool? iabInitiated = null;
            try
            {
                // The catch covers only an exception thrown by this call itself; errors reported
                // later arrive through the error callback.
                _marketService.Initialize(() => { iabInitiated = true; }, error => { iabInitiated = false; });
            }
            catch
            {
                // The box is closed first and the message is shown from its close callback, so the
                // two dialogs don't overlap.
                prgBox.Close().onClose += d =>
                {
                    prgBox = null;
                    _serviceRunner.Prompt("متاسفانه برنامه فروشگاه دستگاه شما هنگام راه‌اندازی خطا داد", RetryMode.NoRetry, MessageType.Error);
                };
                yield break;
            }
            // Waits across frames until one of the two callbacks sets the flag.
            yield return new WaitWhile(() => iabInitiated == null);
            prgBox.Close().onClose += d =>
            {
                prgBox = null;
                // A failed initialization shows an error, and the coroutine still goes on to the
                // inventory query.
                if (iabInitiated.Value == false)
                    _serviceRunner.Prompt("امکان تراکنش مالی وجود ندارد. لطفا برنامه را از طریق برنامه فروشگاه دستگاه خود نصب کنید.", RetryMode.NoRetry, MessageType.Error);
            };
            // Queries with an empty SKU list and only prints the purchases and SKU details it gets
            // back; nothing here uses them.
            _marketService.QueryInventory(
                new string[0],
                (purchaseList, skuInfoList) =>
                {
                    print("onQueryInventorySucceeded:");
                    print(string.Join("\n", purchaseList.Select(p => p.ToString()).ToArray()));
                    print(string.Join("\n", skuInfoList.Select(p => p.ToString()).ToArray()));
                },
                error => { print(error); }
            );
        }

        private void OnBackButtonClick()
        {
            Close();
        }

        private void OnDestroy()
        {
            _accountService.data.coinsChanged -= AccountData_CoinsChanged;
            _accountService.data.energiesChanged -= AccountData_EnergiesChanged;
            _accountService.data.vipExpirationDateChanged -= AccountData_VipExpirationDateChanged;
            _accountService.dataChanged -= AccountDataChanged;
        }

        private void PageNavigation_OnPageHide()
        {
        }

        private void PageNavigation_OnPageShowed()
        {
        }

        private void PageNavigation_OnPageShowing()
        {
        }

        /// <summary>
        /// Buys the SKU in the store with the server-issued payload, then sends the purchase token
        /// and product id to the server for verification. After success, or a purchase the server
        /// has already verified, the product is consumed. onDone then gets false or true and a
        /// message box is shown. A store purchase error is only printed, and onDone is never
        /// called.
        /// </summary>
        private void PurchaseProduct(string developerPayload, string sku, Action<bool> onDone)
        {
            // Created on first use by the quit handler below and reused after that.
            Action onQuit = default;
            _marketService.PurchaseProduct(sku, developerPayload, purchase =>
            {
                ServiceResponse serviceResponse = null;
                _serviceRunner
                .Run(_marketService.VerifyOrder(purchase.purchaseToken, purchase.productId, response => { serviceResponse = response; }), false, AsyncTaskPriority.High).onFinish += () =>
                {
                    if (serviceResponse.isHandled)
                        return true;
                    if (serviceResponse.isSucceeded)
                    {
                        // Consumed only after the server has accepted the token, and before the
                        // caller credits the account.
                        _marketService.ConsumeProduct(sku, null, null);
                        onDone(false);
                        DialogBoxManager.Get<MessageBox>().Open("پیغام", "از خرید شما متشکریم");
                        return true;
                    }
                    // A purchase verified earlier is still consumed, and onDone(true) tells the
                    // caller not to credit the account again.
                    if (serviceResponse.resultCode == Domain.Enums.ApiResultCode.PurchaseAlreadyVerified)
                    {
                        _marketService.ConsumeProduct(sku, null, null);
                        onDone(true);
                        DialogBoxManager.Get<MessageBox>().Open("پیغام", "این محصول قبلا خریداری و به حساب شما اضافه شده");
                        return true;
                    }
                    var prompt = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
                    // If the internet was unreachable, retry runs the whole store purchase again
                    // with the same payload and SKU. Any other error restarts the application.
                    prompt.onRetry += () =>
                    {
                        if (serviceResponse.isInternetNotReachable)
                            PurchaseProduct(developerPayload, sku, onDone);
                        else
                            _applicationService.Restart();
                    };
                    prompt.onQuit = onQuit ?? (onQuit = () => { _applicationService.Quit(); });
                    return true;
                };
            }, error => { print("Purchase Error " + error); });
        }

        /// <summary>
        /// Removing each handler before adding it keeps exactly one subscription per handler on the
        /// current data object, however often this runs.
        /// </summary>
        private void RebindAccountDataEvents()
        {
            _accountService.data.coinsChanged -= AccountData_CoinsChanged;
            _accountService.data.coinsChanged += AccountData_CoinsChanged;
            _accountService.data.energiesChanged -= AccountData_EnergiesChanged;
            _accountService.data.energiesChanged += AccountData_EnergiesChanged;
            _accountService.data.vipExpirationDateChanged -= AccountData_VipExpirationDateChanged;
            _accountService.data.vipExpirationDateChanged += AccountData_VipExpirationDateChanged;
        }

        /// <summary>
        /// Does nothing while the account has no data. Otherwise it writes the coin and energy
        /// counts and picks the VIP sprite.
        /// </summary>
        private void RefreshInventory()
        {
            if (_accountService.data == null)
                return;
            coinsText.text = _accountService.data.coins.ToString();
            energiesText.text = _accountService.data.energies.ToString();
            // The sprite depends only on whether any expiration date is stored, not on a
            // comparison with the current time.
            vipImage.sprite = _accountService.data.vipExpirationDate != null ? vipEnabledSprite : vipDisabledSprite;
        }

        /// <summary>
        /// Removes one item from the one-time group and destroys the whole group once it is empty.
        /// </summary>
        private void RemoveFromOneTimeOfferPackGroup(ShopItemModel item)
        {
            _oneTimeOfferPackGroup.listView.RemoveItem(item);
            if (_oneTimeOfferPackGroup.listView.items.Count == 0)
                Destroy(_oneTimeOfferPackGroup.gameObject);
        }

        /// <summary>
        /// Starts the group building and store check, then subscribes to account replacement,
        /// attaches the value events, and draws the current values once.
        /// </summary>
        private void Start()
        {
            StartCoroutine(Initialize());
            _accountService.dataChanged += AccountDataChanged;
            RebindAccountDataEvents();
            RefreshInventory();
        }

        public override void OnOpen(bool initial)
        {
        }

        /// <summary>
        /// Closes this page only when it is on top of the page stack; otherwise the page on top is
        /// closed instead, so a back action closes a child page first.
        /// </summary>
        protected override void CloseQuery()
        {
            var currentPage = stack.Peek() as Page;
            if (currentPage == this)
                base.CloseQuery();
            else
                currentPage.Close();
        }

        protected override void OnClose()
        {
            print("Closing");
            base.OnClose();
        }
    }
}
