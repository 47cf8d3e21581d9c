/*
 * Page where the player picks a category for a game round. Open stores the game and round, builds
 * one card per round category, then opens the page; a card click is forwarded through
 * onCategorySelected. The change button asks the game helper service to change the round's
 * categories and rebuilds the cards on success. A failed change request offers a retry or quitting
 * the application.
 */
using System;
using System.Collections.Generic;
using Sysavan.Core;
using Sysavan.Domain.Enums;
using Sysavan.Domain.Games;
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Home.SelectGameCategory
{
    public class SelectGameCategoryUI : Page
    {
        public CategoryCard categoryCardPrefab;
        public Transform categoryCardContainer;
        public Button changeCategoriesButton;
        public TextMeshProUGUI changeCategoriesPriceText;

        /// <summary>
        /// Receives the chosen category; clicks have no effect while it is null.
        /// </summary>
        public Action<Category> onCategorySelected;

        readonly List<CategoryCard> _categoryCards = new List<CategoryCard>();
        IApplicationService _applicationService;
        DiContainer _diContainer;
        Game _game;
        IGameHelperService _gameHelperService;
        GameRound _round;
        ServiceRunner _serviceRunner;
        IStartupService _startupService;

        [Inject]
        public void InjectServices(ServiceRunner serviceRunner, IGameHelperService gameHelperService,
            IStartupService startupService, IApplicationService applicationService,
            DiContainer diContainer)
        {
            _serviceRunner = serviceRunner;
            _gameHelperService = gameHelperService;
            _startupService = startupService;
            _applicationService = applicationService;
            _diContainer = diContainer;
        }

        public void Open(IPage parent, Game game, GameRound round)
        {
            _game = game;
            _round = round;
            // Cards are built from the round passed in before the page opens.
            ShowCategories();
            base.Open(parent);
        }

        void ChangeCategories()
        {
            AudioPlayer.instance.Play("AudioClick");

            ServiceResponse<Category[]> serviceResponse = null;
            // On success, the cards are rebuilt from _round.categories; the returned Category
            // array is not read here.
            _serviceRunner.Run(_gameHelperService.ChangeCategories(_game, _round, response => serviceResponse = response),
                false, AsyncTaskPriority.High).onFinish = () =>
            {
                if (serviceResponse.isHandled) return true;

                if (serviceResponse.isSucceeded)
                {
                    ShowCategories();
                    return true;
                }

                var prompt = _serviceRunner.Prompt(serviceResponse, RetryMode.RetryOrCancel);
                prompt.onRetry = ChangeCategories;
                // Choosing quit on this prompt calls _applicationService.Quit.
                prompt.onQuit = _applicationService.Quit;
                return true;
            };
        }

        void ShowCategories()
        {
            // The previous cards are destroyed and the list is emptied, so repeated calls replace
            // the cards instead of adding more.
            _categoryCards.ForEach(card => Destroy(card.gameObject));
            _categoryCards.Clear();

            foreach (var category in _round.categories)
            {
                // Instantiated through the DiContainer, so the card's CategoryDescriptor is
                // injected before Set uses it.
                var card = _diContainer.InstantiatePrefab(categoryCardPrefab, categoryCardContainer).GetComponent<CategoryCard>();
                card.Set(category);
                card.onClick += selected =>
                {
                    AudioPlayer.instance.Play("AudioClick");
                    onCategorySelected?.Invoke(selected);
                };
                _categoryCards.Add(card);
            }

            // The price comes from the startup game settings and is refreshed on each rebuild.
            changeCategoriesPriceText.text = _startupService.gameData.settings.changeCategoriesCoins.ToString();
        }

        void Start()
        {
            changeCategoriesButton.onClick.AddListener(ChangeCategories);
        }

        public override void OnOpen(bool initial)
        {
            gameObject.SetActive(true);
        }

        protected override void CloseQuery()
        {
            base.CloseQuery();
        }

        protected override void OnClose()
        {
            gameObject.SetActive(false);
            base.OnClose();
        }
    }
}
