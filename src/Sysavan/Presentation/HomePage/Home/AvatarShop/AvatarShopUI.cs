/*
 * Runs an avatar shop page. On Awake it merges the shop service's hard- and soft-currency avatar
 * listings into one flat list of part entries. Each category method then filters that list by a
 * part-id range and turns it into rows flagged bought, locked or set from the account's cached id
 * lists. It feeds those rows to one scroll controller and hides the others. Preview and Select act
 * on a tapped row: equip it, buy it with coins, or run a market order, purchase and server
 * verification flow. After a successful server call the id caches are re-read and the visible rows
 * refreshed.
 */
using Sysavan.AvatarTest;
using Sysavan.Core;
using Sysavan.Core.Dialogs;
using Sysavan.Domain.Enums;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Presentation.HomePage.Dialogs;
using Sysavan.Presentation.Avatars;
using GameAnalyticsSDK;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sysavan.Presentation.HomePage.Home.AvatarShop.Scroller;
using Sysavan.Presentation.HomePage.Home.GameMenu;
using Sysavan.Presentation.HomePage.Home.GameStatus;
using Sysavan.Presentation.Applications;
using Sysavan.Services.Markets;
using Sysavan.Services.Models.Market;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Home.AvatarShop
{
    public class AvatarShopUI : Page
    {
        /// <summary>
        /// Assigned in Awake, so it points at the most recently awakened shop page.
        /// </summary>
        public static AvatarShopUI Instance;
        /// <summary>
        /// The gameStatusUI property reads through this reference, so it must be assigned before
        /// Select's out-of-coins dialog is answered.
        /// </summary>
        public GameMenuUI _gameMenuUI;
        public AvatarPopup AvatarPopup;
        public List<ButtonAvatar> ButtonAvatars;
        public UserAvatarView DefaultAvatar;
        /// <summary>
        /// Filled by Concat during Awake with one entry per avatar part id; a grouped listing
        /// expands into several entries that share its id, price, arrangement and groupId.
        /// </summary>
        public List<AvatarModel> Model;
        public AvatarShopScrollController scrollControllerBackground;
        public AvatarShopScrollController scrollControllerClothe;
        public AvatarShopScrollController scrollControllerEye;
        public AvatarShopScrollController scrollControllerFace;
        public AvatarShopScrollController scrollControllerGlasses;
        public AvatarShopScrollController scrollControllerHair;
        public AvatarShopScrollController scrollControllerMouth;
        public AvatarShopScrollController scrollControllerNose;
        /// <summary>
        /// Cleared on every category switch; Preview, Select and UpdateUI find entries by
        /// Details.index, so indexes must be unique within the category on screen.
        /// </summary>
        public List<ShopAvatar> ShopAvatars;
        IAccountService _accountService;
        IApplicationService _applicationService;
        /// <summary>
        /// Parsed ids of the parts the account currently wears; read by IsSet and refreshed after
        /// each successful SetAvatar.
        /// </summary>
        List<int> _avatarPartIds;
        AvatarService _avatarService;
        Canvas _canvas;
        DiContainer _diContainer;
        /// <summary>
        /// Parsed ids of the parts the account owns; read by IsBought and refreshed together with
        /// _avatarPartIds.
        /// </summary>
        List<int> _inventoryAvatarPartIds;
        IMarketService _marketService;
        ServiceRunner _serviceRunner;
        IShopsService _shopsService;

        public GameStatusUI gameStatusUI
        {
            get { return _gameMenuUI.gameStatusUI; }
        }

        /// <summary>
        /// Fetched lazily once and then cached; OnOpen and OnClose toggle it to show or hide the
        /// page.
        /// </summary>
        private Canvas Canvas
        {
            get
            {
                if (!_canvas) _canvas = GetComponent<Canvas>();
                return _canvas;
            }
        }

        /// <summary>
        /// Each category method follows the same steps: reset the preview avatar to the worn parts,
        /// clear ShopAvatars, load rows, show only its own scroller and tint its tab green.
        /// Background rows are entries with part ids from 7000 up to but not including 8000. First
        /// throws if no ButtonAvatar has the matching Type.
        /// </summary>
        public void Background()
        {
            SetDefaultAvatar();
            ClearShopAvatar();
            scrollControllerBackground.SetData(Data(7000, 8000, AvatarPartType.Background));
            DeactivateAllScroller();
            scrollControllerBackground.gameObject.SetActive(true);
            AudioPlayer.instance.Play("AudioClick");
            ButtonAvatars.ForEach(x => { x.Image.color = Color.white; });
            ButtonAvatars.First(x => x.Type == AvatarPartType.Background).Image.color = Color.green;
        }

        public void ClearShopAvatar()
        {
            ShopAvatars.Clear();
        }

        /// <summary>
        /// Clothe uses GroupIdData, so only grouped entries with ids in [6000, 7000) appear, one
        /// row per group.
        /// </summary>
        public void Clothe()
        {
            SetDefaultAvatar();
            ClearShopAvatar();
            scrollControllerClothe.SetData(GroupIdData(6000, 7000, AvatarPartType.Clothe));
            DeactivateAllScroller();
            scrollControllerClothe.gameObject.SetActive(true);
            AudioPlayer.instance.Play("AudioClick");
            ButtonAvatars.ForEach(x => { x.Image.color = Color.white; });
            ButtonAvatars.First(x => x.Type == AvatarPartType.Clothe).Image.color = Color.green;
        }

        public void DeactivateAllButtonBuyShopAvatars()
        {
            foreach (var shopAvatar in ShopAvatars) shopAvatar.SetActiveBuyButton(false);
        }

        /// <summary>
        /// Returns the first model whose part id is currently worn, otherwise the first model, or
        /// null for an empty list. Example: variants 1001, 1002 and 1003 with 1002 worn return the
        /// 1002 model. The worn ids are parsed again from account data on every iteration rather
        /// than taken from _avatarPartIds.
        /// </summary>
        public AvatarShopModel DefaultAvatarModel(List<AvatarShopModel> avatarModels)
        {
            foreach (var avatar in avatarModels)
            {
                var avatarPartIds = _avatarService.GetAvatarPartIds(_accountService.data.avatarPartIds);
                var isWorn = avatarPartIds.Any(x => x == avatar.avatarPartId);
                if (isWorn) return avatar;
            }

            var defaultAvatar = avatarModels.FirstOrDefault();
            return defaultAvatar;
        }

        /// <summary>
        /// Eye rows come from ungrouped data for part ids in [2000, 3000).
        /// </summary>
        public void Eye()
        {
            SetDefaultAvatar();
            ClearShopAvatar();
            scrollControllerEye.SetData(Data(2000, 3000, AvatarPartType.Eye));
            DeactivateAllScroller();
            scrollControllerEye.gameObject.SetActive(true);
            AudioPlayer.instance.Play("AudioClick");
            ButtonAvatars.ForEach(x => { x.Image.color = Color.white; });
            ButtonAvatars.First(x => x.Type == AvatarPartType.Eye).Image.color = Color.green;
        }

        /// <summary>
        /// Face rows use part ids in [5000, 6000); Awake opens this category first.
        /// </summary>
        public void Face()
        {
            SetDefaultAvatar();
            ClearShopAvatar();
            scrollControllerFace.SetData(Data(5000, 6000, AvatarPartType.Face));
            DeactivateAllScroller();
            scrollControllerFace.gameObject.SetActive(true);
            AudioPlayer.instance.Play("AudioClick");
            ButtonAvatars.ForEach(x => { x.Image.color = Color.white; });
            ButtonAvatars.First(x => x.Type == AvatarPartType.Face).Image.color = Color.green;
        }

        public UserAvatarView GetDefaultAvatar()
        {
            return DefaultAvatar;
        }

        /// <summary>
        /// Glasses rows use part ids in [8000, 9000).
        /// </summary>
        public void Glasses()
        {
            SetDefaultAvatar();
            ClearShopAvatar();
            scrollControllerGlasses.SetData(Data(8000, 9000, AvatarPartType.Glasses));
            DeactivateAllScroller();
            scrollControllerGlasses.gameObject.SetActive(true);
            AudioPlayer.instance.Play("AudioClick");
            ButtonAvatars.ForEach(x => { x.Image.color = Color.white; });
            ButtonAvatars.First(x => x.Type == AvatarPartType.Glasses).Image.color = Color.green;
        }

        /// <summary>
        /// Hair rows are grouped entries with part ids in [1000, 2000).
        /// </summary>
        public void Hair()
        {
            SetDefaultAvatar();
            ClearShopAvatar();
            AudioPlayer.instance.Play("AudioClick");
            scrollControllerHair.SetData(GroupIdData(1000, 2000, AvatarPartType.Hair));
            DeactivateAllScroller();
            scrollControllerHair.gameObject.SetActive(true);
            ButtonAvatars.ForEach(x => { x.Image.color = Color.white; });
            ButtonAvatars.First(x => x.Type == AvatarPartType.Hair).Image.color = Color.green;
        }

        /// <summary>
        /// Zenject calls this method. Awake's Concat uses _shopsService and _avatarService, so
        /// injection has to happen before Awake. The account data must already be loaded here
        /// because both id caches are parsed from it at this point.
        /// </summary>
        [Inject]
        public void InjectServices
        (
            IShopsService shopsService,
            IAccountService accountService,
            AvatarService avatarService,
            DiContainer diContainer,
            ServiceRunner serviceRunner,
            IApplicationService applicationService,
            IMarketService marketService
        )
        {
            _shopsService = shopsService;
            _accountService = accountService;
            _avatarService = avatarService;
            _diContainer = diContainer;
            _serviceRunner = serviceRunner;
            _applicationService = applicationService;
            _marketService = marketService;
            _avatarPartIds = _avatarService.GetAvatarPartIds(_accountService.data.avatarPartIds);
            _inventoryAvatarPartIds =
                _avatarService.GetAvatarPartIds(_accountService.data.inventoryOfAvatarPartIds);
        }

        /// <summary>
        /// Mouth rows are grouped entries with part ids in [3000, 4000).
        /// </summary>
        public void Mouth()
        {
            SetDefaultAvatar();
            ClearShopAvatar();
            scrollControllerMouth.SetData(GroupIdData(3000, 4000, AvatarPartType.Mouth));
            DeactivateAllScroller();
            scrollControllerMouth.gameObject.SetActive(true);
            AudioPlayer.instance.Play("AudioClick");
            ButtonAvatars.ForEach(x => { x.Image.color = Color.white; });
            ButtonAvatars.First(x => x.Type == AvatarPartType.Mouth).Image.color = Color.green;
        }

        /// <summary>
        /// Nose rows come from ungrouped data for part ids in [4000, 5000).
        /// </summary>
        public void Nose()
        {
            SetDefaultAvatar();
            ClearShopAvatar();
            scrollControllerNose.SetData(Data(4000, 5000, AvatarPartType.Nose));
            DeactivateAllScroller();
            scrollControllerNose.gameObject.SetActive(true);
            AudioPlayer.instance.Play("AudioClick");
            ButtonAvatars.ForEach(x => { x.Image.color = Color.white; });
            ButtonAvatars.First(x => x.Type == AvatarPartType.Nose).Image.color = Color.green;
        }

        /// <summary>
        /// Re-enables the canvas that OnClose disabled and resets the preview avatar to the worn
        /// parts.
        /// </summary>
        public override void OnOpen(bool initial)
        {
            if (!gameObject.activeSelf) gameObject.SetActive(true);
            Canvas.enabled = true;
            SetDefaultAvatar();
        }

        /// <summary>
        /// A locked row only plays its lock animation. Otherwise the method clears every buy button
        /// and isSelect flag in this category, then marks the tapped row and shows its buy button.
        /// A grouped row opens the popup with its variants and previews the first one. An ungrouped
        /// row applies its part to the reset preview avatar.
        /// </summary>
        public void Preview(AvatarShopModel details)
        {
            var shopAvatar = ShopAvatars.FirstOrDefault(x => x.Details.index == details.index);
            if (shopAvatar == null) return;
            if (details.isLocked)
            {
                shopAvatar.PlayLockAnimation();
                return;
            }

            DeactivateAllButtonBuyShopAvatars();
            DeactiveIsSelected(details);
            shopAvatar.SetActiveBuyButton(true);
            details.isSelect = true;
            if (details.haveGroupId)
            {
                // First throws if the popup ends up with no avatars.
                AvatarPopup.Set(details.avatarType, shopAvatar.Details.avatarModels);
                AvatarPopup.Avatars.First().Preview();
            }
            else
            {
                SetDefaultAvatar();
                shopAvatar.SetAvatarPart(GetDefaultAvatar());
                AudioPlayer.instance.Play("AudioClick");
            }
        }

        /// <summary>
        /// Checks coins first, then picks the part and shop item to act on and dispatches on the
        /// row type. Rows not found among ShopAvatars are ignored.
        /// </summary>
        public void Select(AvatarShopModel details)
        {
            var shopAvatar = ShopAvatars.FirstOrDefault(x => x.Details.index == details.index);
            if (shopAvatar == null) return;
            // Only SoftCurrency rows are checked against the balance. Example: with 50 coins and a
            // cost of 80, the dialog opens and nothing is bought.
            if (details.type == ShopAvatarType.SoftCurrency && _accountService.data.coins < details.cost)
            {
                var dialog = DialogBoxManager.Get<RunOutOfCoinDialogBox>("RunOutOfCoinDialogBox");
                dialog.Open().onClose += dialogBox =>
                {
                    // Button 1 closes the shop and switches to the first bottom navigation button,
                    // and button 2 requests an ad. Any other choice just closes the dialog.
                    switch (dialog.selectedButton)
                    {
                        case 1:
                            Close();
                            gameStatusUI.homePageUI.bottomNavigation.Select(
                                gameStatusUI.homePageUI.bottomNavigation.buttons[0], false);
                            break;
                        case 2:
                            gameStatusUI.homePageUI.RequestAndShowAd();
                            break;
                    }
                };
                shopAvatar.SetActiveBuyButton(false);
                AvatarPopup.Deselect();
                AudioPlayer.instance.Play("AudioBack");
                return;
            }

            int shopItemId;
            int newAvatarPartId;
            // A grouped row takes the variant currently chosen in the popup, not the row's own
            // part and item ids.
            if (details.haveGroupId)
            {
                newAvatarPartId = AvatarPopup.Details.avatarPartId;
                shopItemId = AvatarPopup.Details.id;
            }
            else
            {
                newAvatarPartId = details.avatarPartId;
                shopItemId = details.id;
            }

            // Set and Bought rows are only equipped. SoftCurrency rows are bought with coins and
            // then equipped, and HardCurrency rows go through the market order flow. Any other
            // type only plays the click sound.
            switch (details.type)
            {
                case ShopAvatarType.Set:
                    SetAvatar(details, newAvatarPartId);
                    break;
                case ShopAvatarType.Bought:
                    SetAvatar(details, newAvatarPartId);
                    break;
                case ShopAvatarType.SoftCurrency:
                    BuyAvatar(details, shopItemId, newAvatarPartId);
                    break;
                case ShopAvatarType.HardCurrency:
                    Purchase(details);
                    break;
            }

            AudioPlayer.instance.Play("AudioClick");
        }

        /// <summary>
        /// The range is half-open: for 2000 and 3000, id 2000 is included and 3000 is not. Rows are
        /// sorted by arrangement, and because OrderBy is stable, ties keep the order Concat built.
        /// </summary>
        public List<AvatarModel> Separator(int min, int max)
        {
            var allAvatars = Model.Where(x => x.avatarPartId >= min && x.avatarPartId < max).OrderBy(x => x.arrangement)
                .ToList();
            return allAvatars;
        }

        public void SetDefaultAvatar()
        {
            DefaultAvatar.Set(_accountService.data.avatarPartIds);
        }

        protected override void CloseQuery()
        {
            base.CloseQuery();
        }

        /// <summary>
        /// Hides the canvas before the base class finishes closing the page.
        /// </summary>
        protected override void OnClose()
        {
            Canvas.enabled = false;
            base.OnClose();
        }

        /// <summary>
        /// Builds the variant rows of one group. Every row gets the same passed-in index, and its
        /// bought, locked and set flags come from the cached id lists.
        /// </summary>
        List<AvatarShopModel> AvatarShopModels
        (
            IGrouping<int?, AvatarModel> avatarModels,
            int index,
            AvatarPartType avatarPartType
        )
        {
            var shopModels = new List<AvatarShopModel>();
            foreach (var item in avatarModels)
            {
                var model = new AvatarShopModel();
                model.avatarPartId = item.avatarPartId;
                model.avatarType = avatarPartType;
                model.arrangement = item.arrangement;
                model.cost = item.cost;
                model.discountPercent = item.discountPercent;
                model.groupId = item.groupId;
                model.id = item.id;
                model.oneTimeOffer = item.oneTimeOffer;
                model.requiredLevel = item.requiredLevel;
                model.type = item.type;
                model.isBought = IsBought(item.avatarPartId);
                model.isLocked = IsLocked(model.isBought, item.requiredLevel);
                model.isSet = IsSet(item.avatarPartId);
                model.haveGroupId = HaveGroupId(avatarPartType);
                model.index = index;
                shopModels.Add(model);
            }

            return shopModels;
        }

        /// <summary>
        /// Concat has to run before Face, because Face reads Model to build the first category's
        /// rows.
        /// </summary>
        void Awake()
        {
            Instance = this;
            Concat();
            Face();
        }

        /// <summary>
        /// Buys a shop item with coins through the shop service. On success it marks the row
        /// bought, equips the part and logs a coin sink analytics event. A response already handled
        /// elsewhere is left alone.
        /// </summary>
        void BuyAvatar(AvatarShopModel details, int shopItemId, int avatarPartId)
        {
            ServiceResponse serviceResponse = null;

            var task = _serviceRunner.Run(_shopsService.BuyAvatar(shopItemId, response => serviceResponse = response),
                false, AsyncTaskPriority.High);

            task.onFinish = () =>
            {
                if (serviceResponse.isHandled)
                {
                    return true;
                }

                if (serviceResponse.isSucceeded)
                {
                    // Only the local row is updated here; the inventory cache is re-read from
                    // account data when the following SetAvatar succeeds.
                    details.isBought = true;
                    SetAvatar(details, avatarPartId);
                    GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "Coin", details.cost, "Avatar",
                        details.avatarPartId.ToString());
                    return true;
                }

                // On failure, retry repeats the purchase only when the internet was unreachable
                // and otherwise restarts the application; quit closes it.
                var result = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
                result.onRetry = () =>
                {
                    if (serviceResponse.isInternetNotReachable)
                    {
                        BuyAvatar(details, shopItemId, avatarPartId);
                        return;
                    }

                    _applicationService.Restart();
                };
                result.onQuit = () => { _applicationService.Quit(); };
                return true;
            };
        }

        /// <summary>
        /// Starts a market order for a hard-currency item. A successful order passes its developer
        /// payload and sku to PurchaseProduct, with OnAvatarPurchased as the completion callback.
        /// Retry places the order again, and cancel does nothing further.
        /// </summary>
        void BuyAvatar(AvatarShopModel details)
        {
            ServiceResponse<OrderServiceOutput> response = null;
            var task =
                _serviceRunner
                    .Run(_marketService.Order(details.id, r => response = r), false, AsyncTaskPriority.High);

            task.onFinish += () =>
            {
                if (response.isHandled)
                {
                    return true;
                }

                if (response.isSucceeded)
                {
                    PurchaseProduct(details, response.output.developerPayload, response.output.sku, OnAvatarPurchased);
                    return true;
                }

                var prompt = _serviceRunner.Prompt(response, RetryMode.RetryOrCancel);
                prompt.onRetry = () => { BuyAvatar(details); };
                return true;
            };
        }

        /// <summary>
        /// Collects four sources. Ungrouped listings parse avatarPartIds as a single integer, so
        /// int.Parse throws if the string holds anything else. Grouped listings split it with
        /// GetAvatarPartIds and add one entry per id.
        /// </summary>
        void Concat()
        {
            var fullHardCurrencyShopAvatars = _shopsService.shop.hardCurrencyShop.avatars.Where(a => !a.groupId.HasValue)
                .Select(h => new AvatarModel
                {
                    arrangement = h.arrangement,
                    avatarPartId = int.Parse(h.avatarPartIds),
                    cost = h.price,
                    id = h.id,
                    type = ShopAvatarType.HardCurrency,
                    discountPercent = h.discountPercent,
                    oneTimeOffer = h.oneTimeOffer
                });

            var withHardCurrencyShopAvatars = _shopsService.shop.hardCurrencyShop.avatars.Where(a => a.groupId.HasValue);
            var hardCurrencyAvatarModels = new List<AvatarModel>();
            foreach (var metadata in withHardCurrencyShopAvatars)
            {
                var partIds = _avatarService.GetAvatarPartIds(metadata.avatarPartIds);
                foreach (var item in partIds)
                {
                    hardCurrencyAvatarModels.Add(new AvatarModel
                    {
                        arrangement = metadata.arrangement,
                        avatarPartId = item,
                        cost = metadata.price,
                        id = metadata.id,
                        type = ShopAvatarType.SoftCurrency,
                        groupId = metadata.groupId.Value
                    });
                }
            }

            var fullSoftCurrencyShopAvatars = _shopsService.shop.softCurrencyShop.avatars.Where(a => !a.groupId.HasValue)
                .Select(s => new AvatarModel
                {
                    arrangement = s.arrangement,
                    avatarPartId = int.Parse(s.avatarPartIds),
                    requiredLevel = s.requiredLevel,
                    cost = s.requiredCoins,
                    id = s.id,
                    type = ShopAvatarType.SoftCurrency
                });

            var withSoftCurrencyShopAvatars =
                _shopsService.shop.softCurrencyShop.avatars.Where(a => a.groupId.HasValue);
            var avatarModels = new List<AvatarModel>();
            foreach (var softCurrencyAvatar in withSoftCurrencyShopAvatars)
            {
                var ids = _avatarService.GetAvatarPartIds(softCurrencyAvatar.avatarPartIds);
                foreach (var item in ids)
                {
                    avatarModels.Add(new AvatarModel
                    {
                        arrangement = softCurrencyAvatar.arrangement,
                        avatarPartId = item,
                        requiredLevel = softCurrencyAvatar.requiredLevel,
                        cost = softCurrencyAvatar.requiredCoins,
                        id = softCurrencyAvatar.id,
                        type = ShopAvatarType.SoftCurrency,
                        groupId = softCurrencyAvatar.groupId.Value
                    });
                }
            }

            // The result order is grouped hard-currency, ungrouped hard-currency, ungrouped
            // soft-currency, then grouped soft-currency. Separator keeps this order among entries
            // with equal arrangement.
            Model = hardCurrencyAvatarModels.Concat(fullHardCurrencyShopAvatars.Concat(fullSoftCurrencyShopAvatars.Concat(avatarModels)))
                .ToList();
        }

        /// <summary>
        /// Makes one row per entry in the range without filtering on groupId. Each row's flags are
        /// filled from the cached id lists.
        /// </summary>
        List<AvatarShopModel> Data(int min, int max, AvatarPartType avatarPartType)
        {
            var models = Separator(min, max)
                .Select(item => new AvatarShopModel
                {
                    arrangement = item.arrangement,
                    avatarPartId = item.avatarPartId,
                    cost = item.cost,
                    discountPercent = item.discountPercent,
                    groupId = item.groupId,
                    id = item.id,
                    oneTimeOffer = item.oneTimeOffer,
                    requiredLevel = item.requiredLevel,
                    type = item.type,
                    avatarType = avatarPartType
                }).ToList();

            // The index is the row's position after sorting (0, 1, 2 and so on), which is the key
            // ShopAvatar lookups use.
            var index = 0;
            foreach (var model in models)
            {
                model.isBought = IsBought(model.avatarPartId);
                model.isLocked = IsLocked(IsBought(model.avatarPartId), model.requiredLevel);
                model.isSet = IsSet(model.avatarPartId);
                model.haveGroupId = HaveGroupId(model.avatarType);
                model.index = index;
                index++;
            }

            return models;
        }

        void DeactivateAllScroller()
        {
            scrollControllerEye.gameObject.SetActive(false);
            scrollControllerNose.gameObject.SetActive(false);
            scrollControllerMouth.gameObject.SetActive(false);
            scrollControllerGlasses.gameObject.SetActive(false);
            scrollControllerFace.gameObject.SetActive(false);
            scrollControllerBackground.gameObject.SetActive(false);
            scrollControllerClothe.gameObject.SetActive(false);
            scrollControllerHair.gameObject.SetActive(false);
        }

        /// <summary>
        /// Clears isSelect on every row of the scroller that matches the row's part type.
        /// </summary>
        void DeactiveIsSelected(AvatarShopModel details)
        {
            switch (details.avatarType)
            {
                case AvatarPartType.Hair:
                    foreach (var avatarShopModel in scrollControllerHair.data) avatarShopModel.isSelect = false;
                    break;
                case AvatarPartType.Eye:
                    foreach (var avatarShopModel in scrollControllerEye.data) avatarShopModel.isSelect = false;
                    break;
                case AvatarPartType.Mouth:
                    foreach (var avatarShopModel in scrollControllerMouth.data) avatarShopModel.isSelect = false;
                    break;
                case AvatarPartType.Nose:
                    foreach (var avatarShopModel in scrollControllerNose.data) avatarShopModel.isSelect = false;
                    break;
                case AvatarPartType.Face:
                    foreach (var avatarShopModel in scrollControllerFace.data) avatarShopModel.isSelect = false;
                    break;
                case AvatarPartType.Clothe:
                    foreach (var avatarShopModel in scrollControllerClothe.data) avatarShopModel.isSelect = false;
                    break;
                case AvatarPartType.Glasses:
                    foreach (var avatarShopModel in scrollControllerGlasses.data) avatarShopModel.isSelect = false;
                    break;
                case AvatarPartType.Background:
                    foreach (var avatarShopModel in scrollControllerBackground.data) avatarShopModel.isSelect = false;
                    break;
            }
        }

        /// <summary>
        /// Ungrouped entries in the range are dropped. Each group collapses into one row chosen by
        /// DefaultAvatarModel, so a group of 1001 and 1002 with 1002 worn gives a single row for
        /// 1002. Groups keep their order of first appearance in the sorted list, and indexes run
        /// from 0 in that order.
        /// </summary>
        List<AvatarShopModel> GroupIdData(int min, int max, AvatarPartType avatarPartType)
        {
            var separators = Separator(min, max);
            var withAvatarModels = separators.Where(x => x.groupId.HasValue);
            var grouping = withAvatarModels.GroupBy(x => x.groupId);
            var shopModels = new List<AvatarShopModel>();
            foreach (var group in grouping)
            {
                // AvatarShopModels runs once per item, so a group of n variants builds n separate
                // copies of its n-entry variant list.
                var groupShopModels = group.Select((item, index) => new AvatarShopModel
                {
                    arrangement = item.arrangement,
                    avatarPartId = item.avatarPartId,
                    cost = item.cost,
                    discountPercent = item.discountPercent,
                    groupId = item.groupId,
                    id = item.id,
                    oneTimeOffer = item.oneTimeOffer,
                    requiredLevel = item.requiredLevel,
                    type = item.type,
                    avatarType = avatarPartType,
                    avatarModels = AvatarShopModels(group, 0, avatarPartType)
                }).ToList();
                // DefaultAvatarModel returns null only for an empty group; groups from GroupBy
                // always have at least one item.
                shopModels.Add(DefaultAvatarModel(groupShopModels.ToList()));
            }

            var i = 0;
            foreach (var model in shopModels)
            {
                model.isBought = IsBought(model.avatarPartId);
                model.isLocked = IsLocked(IsBought(model.avatarPartId), model.requiredLevel);
                model.isSet = IsSet(model.avatarPartId);
                // Set to true directly here rather than through HaveGroupId.
                model.haveGroupId = true;
                model.index = i;
                i++;
            }

            return shopModels;
        }

        /// <summary>
        /// Only Hair, Clothe and Mouth count as grouped categories; Preview and Select use this
        /// flag to choose popup variants over the row's own part.
        /// </summary>
        bool HaveGroupId(AvatarPartType avatarType)
        {
            switch (avatarType)
            {
                case AvatarPartType.Hair:
                case AvatarPartType.Clothe:
                case AvatarPartType.Mouth:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns at once if the market service is already initialized. Otherwise it shows a
        /// progress box and starts initialization with callbacks that set a three-state flag. A
        /// synchronous exception closes the box and shows a fixed error message with no retry.
        /// </summary>
        IEnumerator InitializeIAB()
        {
            if (_marketService.initialized) yield break;

            var prgBox = DialogBoxManager.Get<ProgressBox>("Progressbox");
            prgBox.Open();
            // null means still pending, true means success and false means failure.
            bool? iabInitiated = default;
            try
            {
                _marketService.Initialize(
                    () => iabInitiated = true,
                    error => iabInitiated = false);
            }
            catch
            {
                prgBox.Close().onClose += d =>
                {
                    prgBox = null;
                    _serviceRunner.Prompt("امکان تراکنش مالی وجود ندارد. لطفا برنامه را از طریق برنامه فروشگاه دستگاه خود نصب کنید.",
                        RetryMode.NoRetry, MessageType.Error);
                };
                yield break;
            }

            // Checked once per frame; if neither callback ever fires, the coroutine keeps waiting
            // and the progress box stays open.
            yield return new WaitWhile(() => iabInitiated == null);
            // The failure message is shown only after the progress box has finished closing.
            prgBox.Close().onClose += d =>
            {
                prgBox = null;
                var value = iabInitiated.Value;
                if (!value)
                    _serviceRunner.Prompt
                    ("امکان تراکنش مالی وجود ندارد. لطفا برنامه را از طریق برنامه فروشگاه دستگاه خود نصب کنید.",
                        RetryMode.NoRetry, MessageType.Error);
            };
        }

        bool IsBought(int avatarPartId)
        {
            var result = _inventoryAvatarPartIds.Contains(avatarPartId);
            return result;
        }

        /// <summary>
        /// An owned part is never locked; otherwise it is locked while the account level is below
        /// the required level. Example: level 4 with required level 5 is locked, and required level
        /// 4 is not.
        /// </summary>
        bool IsLocked(bool isBought, int requiredLevel)
        {
            if (isBought) return false;
            var locked = _accountService.data.level < requiredLevel;
            return locked;
        }

        bool IsSet(int avatarPartId)
        {
            var result = _avatarPartIds.Contains(avatarPartId);
            return result;
        }

        /// <summary>
        /// The business event is logged even when the product was already purchased. A new purchase
        /// appends "-" and the part id to the local inventory string, so "1001-2003" becomes
        /// "1001-2003-5004" for part 5004, and then equips the part.
        /// </summary>
        void OnAvatarPurchased(bool purchasedAlready, AvatarShopModel details)
        {
            GameAnalytics.NewBusinessEvent("IRR", details.cost, "Avatar", details.avatarPartId.ToString(), "Shop");
            if (purchasedAlready) return;
            _accountService.data.inventoryOfAvatarPartIds =
                $"{_accountService.data.inventoryOfAvatarPartIds}-{details.avatarPartId}";
            SetAvatar(details, details.avatarPartId);
        }

        void Purchase(AvatarShopModel details)
        {
            BuyAvatar(details);
        }

        /// <summary>
        /// Asks the market to purchase the sku and verifies the returned purchase token with the
        /// server. A plain success and PurchaseAlreadyVerified both consume the sku and show an
        /// info message. They differ in the flag they pass to onDone: false for a new purchase,
        /// true for one already verified. A market purchase error is only logged.
        /// </summary>
        void PurchaseProduct(AvatarShopModel details, string developerPayload, string sku,
            System.Action<bool, AvatarShopModel> onDone)
        {
            _marketService.PurchaseProduct(
                sku,
                developerPayload,
                purchase =>
                {
                    ServiceResponse response = null;

                    _serviceRunner
                        .Run(_marketService.VerifyOrder(purchase.purchaseToken, purchase.productId,
                            r => response = r), false, AsyncTaskPriority.High)
                        .onFinish += () =>
                    {
                        if (response.isHandled)
                        {
                            return true;
                        }

                        if (response.isSucceeded)
                        {
                            _marketService.ConsumeProduct(sku, null, null);
                            onDone(false, details);
                            DialogBoxManager.Get<MessageBox>(null)
                                .Open("پیغام", "از خرید شما متشکریم", 9, MessageType.Info);
                            return true;
                        }

                        if (response.resultCode == ApiResultCode.PurchaseAlreadyVerified)
                        {
                            _marketService.ConsumeProduct(sku, null, null);
                            onDone(true, details);
                            DialogBoxManager.Get<MessageBox>(null)
                                .Open("پیغام", "این محصول قبلا خریداری و به حساب شما اضافه شده", 9, MessageType.Info);
                            return true;
                        }

                        // Any other verification result prompts the user. Retry repeats the
                        // purchase only when the internet was unreachable and otherwise restarts
                        // the app; quit closes it.
                        var result = _serviceRunner.Prompt(response, RetryMode.RetryOrQuit);
                        result.onRetry += () =>
                        {
                            if (response.isInternetNotReachable)
                            {
                                PurchaseProduct(details, developerPayload, sku, onDone);
                                return;
                            }

                            _applicationService.Restart();
                        };
                        result.onQuit = () => { _applicationService.Quit(); };
                        return true;
                    };
                },
                error => { Debug.Log("Purchase Error " + error); });
        }

        /// <summary>
        /// Marks the given row as set, clears isSelect on every row of its category and clears
        /// isSet on all rows with a different index. It then reloads that scroller so the cells
        /// redraw.
        /// </summary>
        void RefreshCellViews(AvatarShopModel details)
        {
            details.isSet = true;
            switch (details.avatarType)
            {
                case AvatarPartType.Hair:
                    foreach (var avatarShopModel in scrollControllerHair.data)
                    {
                        avatarShopModel.isSelect = false;
                        if (avatarShopModel.index != details.index) avatarShopModel.isSet = false;
                    }

                    scrollControllerHair.scroller.ReloadData();
                    break;
                case AvatarPartType.Eye:
                    foreach (var avatarShopModel in scrollControllerEye.data)
                    {
                        avatarShopModel.isSelect = false;
                        if (avatarShopModel.index != details.index) avatarShopModel.isSet = false;
                    }

                    scrollControllerEye.scroller.ReloadData();
                    break;
                case AvatarPartType.Mouth:
                    foreach (var avatarShopModel in scrollControllerMouth.data)
                    {
                        avatarShopModel.isSelect = false;
                        if (avatarShopModel.index != details.index) avatarShopModel.isSet = false;
                    }

                    scrollControllerMouth.scroller.ReloadData();
                    break;
                case AvatarPartType.Nose:
                    foreach (var avatarShopModel in scrollControllerNose.data)
                    {
                        avatarShopModel.isSelect = false;
                        if (avatarShopModel.index != details.index) avatarShopModel.isSet = false;
                    }

                    scrollControllerNose.scroller.ReloadData();
                    break;
                case AvatarPartType.Face:
                    foreach (var avatarShopModel in scrollControllerFace.data)
                    {
                        avatarShopModel.isSelect = false;
                        if (avatarShopModel.index != details.index) avatarShopModel.isSet = false;
                    }

                    scrollControllerFace.scroller.ReloadData();
                    break;
                case AvatarPartType.Clothe:
                    foreach (var avatarShopModel in scrollControllerClothe.data)
                    {
                        avatarShopModel.isSelect = false;
                        if (avatarShopModel.index != details.index) avatarShopModel.isSet = false;
                    }

                    scrollControllerClothe.scroller.ReloadData();
                    break;
                case AvatarPartType.Glasses:
                    foreach (var avatarShopModel in scrollControllerGlasses.data)
                    {
                        avatarShopModel.isSelect = false;
                        if (avatarShopModel.index != details.index) avatarShopModel.isSet = false;
                    }

                    scrollControllerGlasses.scroller.ReloadData();
                    break;
                case AvatarPartType.Background:
                    foreach (var avatarShopModel in scrollControllerBackground.data)
                    {
                        avatarShopModel.isSelect = false;
                        if (avatarShopModel.index != details.index) avatarShopModel.isSet = false;
                    }

                    scrollControllerBackground.scroller.ReloadData();
                    break;
            }
        }

        /// <summary>
        /// Saves the equipped part through the account service. On success it re-parses both id
        /// caches from account data and refreshes the UI. Failures use the same retry-or-quit
        /// prompt as the other server calls.
        /// </summary>
        void SetAvatar(AvatarShopModel details, int avatarPartId)
        {
            ServiceResponse serviceResponse = null;

            var task = _serviceRunner.Run(_accountService.SetAvatar(avatarPartId, response => serviceResponse = response),
                false, AsyncTaskPriority.High);
            task.onFinish = () =>
            {
                if (serviceResponse.isHandled)
                {
                    return true;
                }

                if (serviceResponse.isSucceeded)
                {
                    _avatarPartIds = _avatarService.GetAvatarPartIds(_accountService.data.avatarPartIds);
                    _inventoryAvatarPartIds =
                        _avatarService.GetAvatarPartIds(_accountService.data.inventoryOfAvatarPartIds);
                    UpdateUI(details);
                    return true;
                }

                var result = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrQuit);
                result.onRetry = () =>
                {
                    if (serviceResponse.isInternetNotReachable)
                    {
                        SetAvatar(details, avatarPartId);
                        return;
                    }

                    _applicationService.Restart();
                };
                result.onQuit = () => { _applicationService.Quit(); };
                return true;
            };
        }

        /// <summary>
        /// In-app billing is prepared as a coroutine so the progress box can stay open while the
        /// market service initializes.
        /// </summary>
        void Start()
        {
            StartCoroutine(InitializeIAB());
        }

        /// <summary>
        /// If the row is no longer among ShopAvatars, for example after a category switch, nothing
        /// on screen is refreshed.
        /// </summary>
        void UpdateUI(AvatarShopModel details)
        {
            var shopAvatar = ShopAvatars.FirstOrDefault(x => x.Details.index == details.index);
            if (shopAvatar == null)
            {
                return;
            }

            SetDefaultAvatar();
            AvatarPopup.Deselect();
            RefreshCellViews(details);
        }

        /// <summary>
        /// Pairs a category tab's image with its part type; the category methods tint the image
        /// whose Type matches their category.
        /// </summary>
        [System.Serializable]
        public class ButtonAvatar
        {
            public Image Image;
            public AvatarPartType Type;
        }
    }
}
