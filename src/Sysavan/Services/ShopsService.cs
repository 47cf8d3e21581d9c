/*
 * Provides the shop catalogue and shop purchases through coroutine-style IEnumerator methods that
 * report results through callbacks. Every method that reaches the server first checks internet
 * reachability. When the internet is unreachable, it hands the caller an unreachable response and
 * never calls the API. After a successful purchase, the service changes the local account data
 * (coins, avatar part inventory, rename count) before passing the handled response on. GetAll
 * serves the shop from one stored ShopCache record while that record is current, and otherwise
 * calls Fetch and inserts or updates the record. The shop property holds the last loaded
 * catalogue, and both item purchases look up their prices in it.
 */
using System;
using System.Collections;
using System.Linq;
using Sysavan.DataAccess;
using Sysavan.Domain.Shops;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Startup.GameData;
using Sysavan.WebApi;
using Sysavan.WebApi.Infrastructure;
using Zenject;

namespace Sysavan.Services
{
    public class ShopsService : IShopsService
    {
        readonly IAccountService _accountService;
        readonly InternetReachabilityChecker _internetReachabilityChecker;
        readonly IRepository _repository;
        readonly IServiceResponseHandler _serviceResponseHandler;
        readonly IShopsApi _shopsApi;
        readonly IStartupService _startupService;

        /// <summary>
        /// Set only by GetAll, from the cache or from a fetch. It stays null until then, and it is
        /// null after a failed fetch when no cache record exists. BuyAvatar and
        /// BuyExperienceAccelerator read it, so GetAll has to run before them.
        /// </summary>
        public Shop shop { get; private set; }

        public ShopsService(IShopsApi shopsApi, IAccountService accountService, IStartupService startupService,
            IServiceResponseHandler serviceResponseHandler, IRepository repository,
            InternetReachabilityChecker internetReachabilityChecker)
        {
            _shopsApi = shopsApi;
            _accountService = accountService;
            _startupService = startupService;
            _serviceResponseHandler = serviceResponseHandler;
            _repository = repository;
            _internetReachabilityChecker = internetReachabilityChecker;
        }

        /// <summary>
        /// The server performs the purchase, and this method only repeats its effect on the local
        /// account, so no account reload is needed. The callback always receives the handled
        /// response, whether the purchase succeeded or failed.
        /// </summary>
        public IEnumerator BuyAvatar(int shopItemId, Action<ServiceResponse> callback)
        {
            // Returning before the API call means an offline caller gets an immediate callback and
            // the coroutine ends at once.
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            // Yielding the API enumerator makes the caller's coroutine wait for the request to
            // finish. The lambda then runs once, with the response.
            yield return _shopsApi.BuyAvatar(shopItemId, apiResponse =>
            {
                if (apiResponse.isSucceeded)
                {
                    // Single requires exactly one avatar with this id in the loaded soft currency
                    // shop. The price is taken from that local copy, not from the response.
                    var avatar = shop.softCurrencyShop.avatars.Single(a => a.id == shopItemId);
                    _accountService.data.coins -= avatar.requiredCoins;
                    // The inventory is a dash-joined string. For example, an inventory of "3-7"
                    // plus avatarPartIds "12-15" becomes "3-7-12-15".
                    _accountService.data.inventoryOfAvatarPartIds += "-" + avatar.avatarPartIds;
                }

                // Handle runs after the local update, so the callback already sees the reduced
                // coin balance.
                callback(_serviceResponseHandler.Handle(apiResponse));
            });
        }

        /// <summary>
        /// Works like BuyAvatar, but a successful purchase changes only the coin balance. The
        /// accelerator itself is not recorded locally.
        /// </summary>
        public IEnumerator BuyExperienceAccelerator(int shopItemId, Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _shopsApi.BuyExperienceAccelerator(shopItemId, apiResponse =>
            {
                if (apiResponse.isSucceeded)
                {
                    // The accelerator must exist exactly once in the loaded soft currency shop.
                    var accelerator =
                        shop.softCurrencyShop.experienceAccelerators.Single(a => a.id == shopItemId);
                    _accountService.data.coins -= accelerator.requiredCoins;
                }

                callback(_serviceResponseHandler.Handle(apiResponse));
            });
        }

        public IEnumerator BuyRenameAbility(Action<ServiceResponse> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _shopsApi.BuyRenameAbility(apiResponse =>
            {
                if (apiResponse.isSucceeded)
                {
                    // The price comes from the startup game settings, not from the shop. The
                    // purchased ability is counted by incrementing renameAbilityCount.
                    _accountService.data.coins -= _startupService.gameData.settings.renameCoins;
                    _accountService.data.renameAbilityCount++;
                }

                callback(_serviceResponseHandler.Handle(apiResponse));
            });
        }

        /// <summary>
        /// Removes the stored shop record and leaves the shop property unchanged. Because no cache
        /// record is then found, the next GetAll call fetches again.
        /// </summary>
        public void ClearCache()
        {
            _repository.DeleteAll<ShopCache>(null);
        }

        /// <summary>
        /// Reads only from the server. It neither touches the cache nor sets the shop property,
        /// which is why GetAll wraps it.
        /// </summary>
        public IEnumerator Fetch(Action<ServiceResponse<Shop>> callback)
        {
            if (_internetReachabilityChecker.IsNotReachable())
            {
                callback(new ServiceResponse<Shop>().MarkAsUnreachableInternet());
                yield break;
            }

            yield return _shopsApi.GetAll(apiResponse =>
            {
                Shop output = null;

                // A null payload leaves output null, and the response is still handled and passed
                // on.
                if (apiResponse.payload != null)
                {
                    var apiOutput = apiResponse.payload;
                    // The two currency section models are always created. Because of the
                    // null-conditional chains, a missing section or list on the API side becomes a
                    // null list, not an empty one. Some fields are renamed along the way: coin and
                    // energy amounts come from item.coins and item.energies, and each pack's
                    // accelerator is copied only when present.
                    output = new Shop
                    {
                        hardCurrencyShop = new Shop.HardCurrencyShopModel
                        {
                            avatars = apiOutput.hardCurrencyShop?.avatars?.Select(item => new Shop.HardCurrencyShopModel.AvatarModel
                            {
                                arrangement = item.arrangement,
                                avatarPartIds = item.avatarPartIds,
                                discountPercent = item.discountPercent,
                                groupId = item.groupId,
                                id = item.id,
                                oneTimeOffer = item.oneTimeOffer,
                                price = item.price
                            }).ToList(),
                            coins = apiOutput.hardCurrencyShop?.coins?.Select(item => new Shop.HardCurrencyShopModel.CoinModel
                            {
                                arrangement = item.arrangement,
                                amount = item.coins,
                                discountPercent = item.discountPercent,
                                id = item.id,
                                oneTimeOffer = item.oneTimeOffer,
                                pictureId = item.pictureId,
                                price = item.price
                            }).ToList(),
                            energies = apiOutput.hardCurrencyShop?.energies?.Select(item => new Shop.HardCurrencyShopModel.EnergyModel
                            {
                                arrangement = item.arrangement,
                                discountPercent = item.discountPercent,
                                amount = item.energies,
                                id = item.id,
                                oneTimeOffer = item.oneTimeOffer,
                                pictureId = item.pictureId,
                                price = item.price
                            }).ToList(),
                            packs = apiOutput.hardCurrencyShop?.packs?.Select(item => new Shop.HardCurrencyShopModel.PackModel
                            {
                                accelerator = item.accelerator == null
                                    ? null
                                    : new Shop.HardCurrencyShopModel.PackModel.AcceleratorModel
                                    {
                                        factor = item.accelerator.factor,
                                        NumberOfDays = item.accelerator.NumberOfDays
                                    },
                                arrangement = item.arrangement,
                                avatarParts = item.avatarParts,
                                coins = item.coins,
                                discountPercent = item.discountPercent,
                                energies = item.energies,
                                oneTimeOffer = item.oneTimeOffer,
                                price = item.price,
                                requiredLevel = item.requiredLevel
                            }).ToList(),
                            stickers = apiOutput.hardCurrencyShop?.stickers?.Select(item => new Shop.HardCurrencyShopModel.StickerPackModel
                            {
                                arrangement = item.arrangement,
                                discountPercent = item.discountPercent,
                                id = item.id,
                                oneTimeOffer = item.oneTimeOffer,
                                packId = item.packId,
                                price = item.price
                            }).ToList(),
                            vips = apiOutput.hardCurrencyShop?.vips?.Select(item => new Shop.HardCurrencyShopModel.VipModel
                            {
                                arrangement = item.arrangement,
                                id = item.id,
                                numberOfDays = item.numberOfDays,
                                oneTimeOffer = item.oneTimeOffer,
                                pictureId = item.pictureId,
                                price = item.price
                            }).ToList()
                        },
                        softCurrencyShop = new Shop.SoftCurrencyShopModel
                        {
                            avatars = apiOutput.softCurrencyShop?.avatars?.Select(item => new Shop.SoftCurrencyShopModel.AvatarModel
                            {
                                arrangement = item.arrangement,
                                avatarPartIds = item.avatarPartIds,
                                groupId = item.groupId,
                                id = item.id,
                                requiredCoins = item.requiredCoins,
                                requiredLevel = item.requiredLevel
                            }).ToList(),
                            experienceAccelerators = apiOutput.softCurrencyShop?.experienceAccelerators?.Select(item => new Shop.SoftCurrencyShopModel.ExperienceAcceleratorModel
                            {
                                arrangement = item.arrangement,
                                factor = item.factor,
                                id = item.id,
                                numberOfDays = item.numberOfDays,
                                requiredCoins = item.requiredCoins
                            }).ToList()
                        }
                    };
                }

                // This callback runs on every path that reaches the API, whether or not the
                // payload is null, so GetAll can count on receiving a response.
                callback(_serviceResponseHandler.Handle(apiResponse, output));
            });
        }

        /// <summary>
        /// The cache holds a single record, and its freshness is judged against shopsModifiedDate
        /// from the startup game data. That data must be loaded before this runs.
        /// </summary>
        public IEnumerator GetAll(Action<ServiceResponse<Shop>> callback)
        {
            var modifiedDate = _startupService.gameData.shopsModifiedDate;
            var shopCache = _repository.GetAll<ShopCache>().FirstOrDefault();
            // Uses >= so that a record stamped with the same date counts as current. For example,
            // a cache date equal to shopsModifiedDate is served without any network call.
            if (shopCache != null && shopCache.modifiedDate >= modifiedDate)
            {
                shop = shopCache.shop;
                callback(ServiceResponse<Shop>.CreateSucceededResponse(shopCache.shop));
                yield break;
            }

            ServiceResponse<Shop> serviceResponse = null;
            // The lambda stores Fetch's result in a local variable, which can be read once the
            // yielded Fetch coroutine has finished.
            yield return Fetch(response => serviceResponse = response);
            // The response is stored only when it succeeded and isHandled is false. Any other
            // response leaves the existing record as it is.
            if (!serviceResponse.isHandled && serviceResponse.isSucceeded)
                if (shopCache == null)
                {
                    // The record takes the startup modified date, not a date from the response, so
                    // the check at 222 keeps matching until the startup data reports a newer date.
                    shopCache = new ShopCache
                    {
                        modifiedDate = modifiedDate,
                        shop = serviceResponse.output
                    };
                    // The value returned by Insert replaces the local object, and that returned
                    // record becomes the source for the shop property.
                    shopCache = _repository.Insert(shopCache);
                }
                else
                {
                    // Overwrites the stale record in place, so there is still only one cache
                    // record.
                    shopCache.modifiedDate = modifiedDate;
                    shopCache.shop = serviceResponse.output;
                    _repository.Update(shopCache);
                }

            // If a stale record exists and the fetch failed, the property keeps the old cached
            // catalogue even though the callback reports failure. If there is no record and the
            // fetch failed, the property becomes null.
            shop = shopCache?.shop;
            callback(serviceResponse);
        }

        /// <summary>
        /// Writes the in-memory shop back into the existing record and keeps that record's
        /// modifiedDate. It does nothing when no record exists, because it never creates one.
        /// </summary>
        public void UpdateCache()
        {
            var shopCache = _repository.GetAll<ShopCache>().FirstOrDefault();
            if (shopCache == null) return;
            shopCache.shop = shop;
            _repository.Update(shopCache);
        }
    }
}
