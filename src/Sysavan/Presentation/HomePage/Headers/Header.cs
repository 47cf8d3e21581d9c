/*
 * Drives the home page header: it shows the account's coins, energy and VIP state, opens balloon
 * boxes or the shop from its buttons, and shows or hides itself through a canvas group. Event
 * handlers push account values in by calling Refresh. When the account data object itself is
 * replaced, the per-field handlers are attached to the new object. Visibility changes go to an
 * optional HeaderMotion, whose onEnd callback settles the final alpha and input blocking; without
 * a motion, that step is called directly.
 */
using System;
using Sysavan.Core.Dialogs;
using Sysavan.Core.Views.BottomNavigations;
using Sysavan.Presentation.HomePage.Shops;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.Startup.GameData;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Object = UnityEngine.Object;

namespace Sysavan.Presentation.HomePage.Headers
{
    public class Header : MonoBehaviour
    {
        public Button backButton;
        public CanvasGroup canvasGroup;
        public BalloonBox coinsBalloonBox;
        public HeaderButton coinsButton;
        public BalloonBox energyBalloonBox;
        public HeaderButton energyButton;
        public BalloonBox helpBalloonBox;
        public Button helpButton;
        public BalloonBox vipBalloonBox;
        public VipButton vipButton;

        private IAccountService _accountService;
        private IEnergyService _energyService;
        
        public HomePageUI homePageUI { get; set; }
        public bool isVisible { get; private set; }
        public HeaderMotion motion { get; private set; }

        public event Action onHelpButtonClick;
        public event Action<ShopViewType> onOpenShop;

        /// <summary>
        /// BalloonBox.Open takes the message before the title, hence the swapped order.
        /// </summary>
        public void OpenHelpBalloonBox(string title, string message)
        {
            helpBalloonBox.Open(message, title);
        }

        /// <summary>
        /// VIP shows as enabled whenever an expiration date exists; the date is not compared with
        /// the current time here.
        /// </summary>
        public void Refresh()
        {
            coinsButton.amountText.text = _accountService.data.coins.ToString();
            energyButton.amountText.text = _accountService.data.energies.ToString();
            vipButton.isEnabled = _accountService.data.vipExpirationDate != null;
        }

        /// <summary>
        /// Each button is active only if its flag is in the mask. For example, Coins | Back shows
        /// the coins and back buttons and hides energy, VIP and help.
        /// </summary>
        public void SetButtonsVisibility(HeaderButtonVisibility value)
        {
            coinsButton.gameObject.SetActive((value & HeaderButtonVisibility.Coins) == HeaderButtonVisibility.Coins);
            energyButton.gameObject.SetActive((value & HeaderButtonVisibility.Energies) ==
                                              HeaderButtonVisibility.Energies);
            vipButton.gameObject.SetActive((value & HeaderButtonVisibility.Vip) == HeaderButtonVisibility.Vip);
            backButton.gameObject.SetActive((value & HeaderButtonVisibility.Back) == HeaderButtonVisibility.Back);
            helpButton.gameObject.SetActive((value & HeaderButtonVisibility.Help) == HeaderButtonVisibility.Help);
        }

        /// <summary>
        /// Repeating the current value does nothing. Input stays blocked for the whole transition
        /// until OnEndTransition restores it, and showing sets alpha to 1 up front. Without a
        /// HeaderMotion, the end state is applied at once.
        /// </summary>
        public void SetVisibility(bool value)
        {
            if (isVisible == value) return;
            
            canvasGroup.blocksRaycasts = false;
            
            isVisible = value;

            if (isVisible)
            {
                canvasGroup.alpha = 1;
            }
            
            if (motion)
            {
                motion.PlayVisibilityMotion();
            }
            else
            {
                OnEndTransition();
            }
        }

        private void AccountData_CoinsChanged(int oldValue, int newValue)
        {
            Refresh();
        }

        private void AccountData_EnergiesChanged(int oldValue, int newValue)
        {
            Refresh();
        }

        private void AccountData_VipExpirationDateChanged(DateTime? oldValue, DateTime? newValue)
        {
            Refresh();
        }

        /// <summary>
        /// The whole data object changed, so the field handlers are attached to the new object
        /// before refreshing.
        /// </summary>
        private void AccountDataChanged(AccountDetailsServiceModel oldValue, AccountDetailsServiceModel newValue)
        {
            RebindAccountDataEvents();
            Refresh();
        }
        
        private void BackButton_OnClick()
        {
            homePageUI.OnBackButtonClick();
        }

        private void CoinsButton_OnAddClick()
        {
            OpenShop(ShopViewType.Coins);
        }

        private void EnergyButton_OnAddClick()
        {
            OpenShop(ShopViewType.Energies);
        }

        /// <summary>
        /// Returns the explanatory message, filled with the minutes per new energy and the energy
        /// capacity, plus a value. The value is a fixed text when no energy is pending; otherwise
        /// it is the remaining time as h:mm:ss, so 1 h 5 min 9 s gives 1:05:09.
        /// </summary>
        private (string, string) GetEnergyStatus()
        {
            var message = $"برای شروع بازی جدید\nبه انرژی نیاز داری\nهر {_energyService.minutesToGiveEnergy} دقیقه یک انرژی\nجدید می\u200Cگیری\nظرفیت انرژی {_energyService.energyCapacity} تاست";
            var value = _energyService.remainingTimeForNewEnergy == null ? "انرژیت پره" : _energyService.remainingTimeForNewEnergy.Value.ToString(@"h\:mm\:ss");

            return (message, value);
        }

        /// <summary>
        /// Null without VIP. Otherwise it measures the time left until expiry against server time.
        /// The h:m:s format leaves out whole days, so days get their own prefix: 2 days 3 h 4 min 5
        /// s gives the day text for 2 followed by 3:4:5.
        /// </summary>
        private string GetVipStatus()
        {
            if (_accountService.data.vipExpirationDate == null) return null;
            var remainingTime = _accountService.data.vipExpirationDate.Value - ServerTime.now;
            var days = remainingTime.Days;
            var daysText = days > 0 ? $"{days} روز و " : "";

            return daysText + remainingTime.ToString(@"h\:m\:s");
        }

        private void HelpButton_OnClick()
        {
            onHelpButtonClick?.Invoke();
        }

        [Inject]
        private void InjectServices(IAccountService accountService, IEnergyService energyService)
        {
            _accountService = accountService;
            _energyService = energyService;
        }

        /// <summary>
        /// The field handlers can only be removed while a data object exists; the service-level
        /// handler is removed regardless.
        /// </summary>
        private void OnDestroy()
        {
            if (_accountService.data != null)
            {
                _accountService.data.coinsChanged -= AccountData_CoinsChanged;
                _accountService.data.energiesChanged -= AccountData_EnergiesChanged;
                _accountService.data.vipExpirationDateChanged -= AccountData_VipExpirationDateChanged;
            }

            _accountService.dataChanged -= AccountDataChanged;
        }

        /// <summary>
        /// Final state after a transition: either fully shown and clickable, or transparent with
        /// raycasts off.
        /// </summary>
        private void OnEndTransition()
        {
            canvasGroup.alpha = isVisible ? 1 : 0;
            canvasGroup.blocksRaycasts = isVisible;
        }

        private void OpenCoinsBalloonBox()
        {
            coinsBalloonBox.Open();
        }

        private void OpenEnergyBalloonBox()
        {
            var (message, value) = GetEnergyStatus();

            energyBalloonBox.Open(message, value);
        }

        /// <summary>
        /// Switches the bottom navigation to the Home tab, then raises onOpenShop with the
        /// requested view.
        /// </summary>
        private void OpenShop(ShopViewType shopViewType)
        {
            print(shopViewType);
            homePageUI.bottomNavigation.Select(homePageUI.bottomNavigation.buttons[(int) BottomNavigation.Button.Home],
                false);
            onOpenShop?.Invoke(shopViewType);
        }

        /// <summary>
        /// Does nothing while there is no account data. Removing each handler before adding it
        /// keeps one subscription per handler, even when this runs again for the same object.
        /// </summary>
        private void RebindAccountDataEvents()
        {
            if (_accountService.data == null) return;

            _accountService.data.coinsChanged -= AccountData_CoinsChanged;
            _accountService.data.coinsChanged += AccountData_CoinsChanged;

            _accountService.data.energiesChanged -= AccountData_EnergiesChanged;
            _accountService.data.energiesChanged += AccountData_EnergiesChanged;

            _accountService.data.vipExpirationDateChanged -= AccountData_VipExpirationDateChanged;
            _accountService.data.vipExpirationDateChanged += AccountData_VipExpirationDateChanged;
        }

        /// <summary>
        /// Looks up the motion and gives it its end callback, then registers three balloon boxes
        /// with the back-stack handling. It hooks the button events and attaches the account
        /// handlers before the first Refresh.
        /// </summary>
        private void Start()
        {
            motion = GetComponent<HeaderMotion>();

            if (motion)
            {
                motion.onEnd = OnEndTransition;
            }

            DialogBoxManager.HandleBackStackOnOpening(energyBalloonBox);
            DialogBoxManager.HandleBackStackOnOpening(coinsBalloonBox);
            DialogBoxManager.HandleBackStackOnOpening(vipBalloonBox);

            coinsButton.onAddClick += CoinsButton_OnAddClick;
            coinsButton.onClick += OpenCoinsBalloonBox;
            energyButton.onAddClick += EnergyButton_OnAddClick;
            energyButton.onClick += OpenEnergyBalloonBox;
            vipButton.onClick += VipButton_OnClick;
            backButton.onClick.AddListener(BackButton_OnClick);
            helpButton.onClick.AddListener(HelpButton_OnClick);

            _accountService.dataChanged += AccountDataChanged;
            RebindAccountDataEvents();

            Refresh();
        }

        /// <summary>
        /// Open balloon boxes are rewritten every frame so their countdowns keep ticking.
        /// </summary>
        private void Update()
        {
            if (energyBalloonBox.opened)
            {
                var (message, value) = GetEnergyStatus();

                energyBalloonBox.message = message;
                energyBalloonBox.value = value;
            }

            if (vipBalloonBox.opened)
            {
                vipBalloonBox.value = GetVipStatus();
            }
        }

        /// <summary>
        /// With a VIP expiry date, the status box opens; without one, the shop opens on its VIP
        /// view.
        /// </summary>
        private void VipButton_OnClick()
        {
            if (_accountService.data.vipExpirationDate.HasValue)
            {
                vipBalloonBox.Open(GetVipStatus());
            }
            else
            {
                OpenShop(ShopViewType.Vip);
            }
        }
    }
}
