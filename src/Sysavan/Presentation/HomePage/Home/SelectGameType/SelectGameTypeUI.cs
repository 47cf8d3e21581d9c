/*
 * Lets the player start a ranked match paid with coins or with energy. Start hooks both buttons to
 * CreateRankedMatch, and OnOpen writes the prices, taking the coin price from startup settings.
 * CreateRankedMatch first checks the account balance. When the balance is short, it opens a
 * run-out dialog, and OnRunOutDialogClose turns the chosen button into a jump to the shop tab or
 * an ad request. Otherwise it runs the game-creation call through the service runner. When that
 * finishes, it opens the game status page with the new game or shows a retry prompt.
 */
using Sysavan.Core;
using Sysavan.Core.Dialogs;
using Sysavan.Core.Views.BottomNavigations;
using Sysavan.Domain.Enums;
using Sysavan.Domain.Games;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.HomePage.Dialogs;
using Sysavan.Presentation.HomePage.Home.GameStatus;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using UnityEngine;
using Zenject;

namespace Sysavan.Presentation.HomePage.Home.SelectGameType
{
    public class SelectGameTypeUI : Page
    {
        public RankedMatchButton coinsRankedMatchButton;
        public RankedMatchButton energyRankedMatchButton;
        public GameStatusUI gameStatusUI;

        IAccountService _accountService;
        DiContainer _diContainer;
        IGameHelperService _gameHelperService;
        ServiceRunner _serviceRunner;
        IStartupService _startupService;

        [Inject]
        public void InjectServices(ServiceRunner serviceRunner, IGameHelperService gameHelperService,
            IAccountService accountService, IStartupService startupService, DiContainer diContainer)
        {
            _serviceRunner = serviceRunner;
            _gameHelperService = gameHelperService;
            _accountService = accountService;
            _startupService = startupService;
            _diContainer = diContainer;
        }

        void CreateRankedMatch(RankedMatchType type)
        {
            AudioPlayer.instance.Play("AudioClick");

            // Coin matches need at least the configured price: with a price of 50, a balance of 49
            // opens the run-out dialog, while 50 goes on to the request.
            if (type == RankedMatchType.ByCoin && _accountService.data.coins < _startupService.gameData.settings.rankedMatchCoins)
            {
                var dialog = DialogBoxManager.Get<RunOutOfCoinDialogBox>("RunOutOfCoinDialogBox");
                // Injects dependencies into the dialog's components before it is opened.
                _diContainer.InjectGameObject(dialog.gameObject);
                // The lambda reads selectedButton when the dialog closes, so it sees the button
                // the player pressed.
                dialog.Open().onClose += dialogBox => OnRunOutDialogClose(dialog.selectedButton);
                return;
            }

            // An energy match needs one energy, the same figure OnOpen shows as its price.
            if (type == RankedMatchType.ByEnergy && _accountService.data.energies < 1)
            {
                var dialog = DialogBoxManager.Get<RunOutOfEnergyDialogBox>("RunOutOfEnergyDialogBox");
                _diContainer.InjectGameObject(dialog.gameObject);
                dialog.Open().onClose += dialogBox => OnRunOutDialogClose(dialog.selectedButton);
                return;
            }

            // Captured by both lambdas: the service callback stores the response here and the
            // onFinish handler reads it.
            ServiceResponse<Game> serviceResponse = null;
            _serviceRunner.Run(_gameHelperService.CreateRankedMatch(type, response => serviceResponse = response),
                false, AsyncTaskPriority.High).onFinish = () =>
            {
                // A response already marked handled needs no further UI, so the handler just
                // returns true.
                if (serviceResponse.isHandled) return true;

                if (serviceResponse.isSucceeded)
                {
                    gameStatusUI.Open(this);
                    gameStatusUI.game = serviceResponse.output;
                    return true;
                }

                // Retry calls CreateRankedMatch again with the same type, so the click sound and
                // the balance checks run again before a new request.
                _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrCancel).onRetry = () => CreateRankedMatch(type);
                return true;
            };
        }

        /// <summary>
        /// Handles the close of either run-out dialog. The chosen index is compared with the
        /// RunOutOfEnergyDialogBox button constants in both cases, and any other value does
        /// nothing.
        /// </summary>
        void OnRunOutDialogClose(int selectedButton)
        {
            var homePageUI = HomePageUI.current;

            switch (selectedButton)
            {
                case RunOutOfEnergyDialogBox.BTN_BUY:
                    // Buy selects the Shop button of the home page's bottom navigation.
                    homePageUI.bottomNavigation.Select(homePageUI.bottomNavigation.buttons[(int) BottomNavigation.Button.Shop], false);
                    break;
                case RunOutOfEnergyDialogBox.BTN_ADS:
                    homePageUI.RequestAndShowAd();
                    break;
            }
        }

        void Start()
        {
            coinsRankedMatchButton.button.onClick.AddListener(() => CreateRankedMatch(RankedMatchType.ByCoin));
            energyRankedMatchButton.button.onClick.AddListener(() => CreateRankedMatch(RankedMatchType.ByEnergy));
        }

        public override void OnOpen(bool initial)
        {
            // Prices are rewritten on every open, so the label follows the current startup
            // settings.
            coinsRankedMatchButton.priceText.text = _startupService.gameData.settings.rankedMatchCoins.ToString();
            energyRankedMatchButton.priceText.text = "1";
            gameObject.SetActive(true);
        }

        protected override void CloseQuery()
        {
            base.CloseQuery();
        }

        protected override void OnClose()
        {
            // Hides the page before handing over to the base close logic.
            gameObject.SetActive(false);
            base.OnClose();
        }
    }
}
