/*
 * Renders one day slot of the daily reward dialog. Set picks the reward category from which of
 * coins and energies are present, formats the text with that category's unitName, and chooses an
 * icon sprite by amount. It then applies the normal or the highlighted look. The shiny effect is
 * looked up once in Awake and is optional, as are the glow, the single icon and the composite icon
 * container.
 */
using Sysavan.Services.Models.Startup.GameData;
using Coffee.UIExtensions;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Dialogs.DailyRewardDialog
{
    public class DailyRewardView : MonoBehaviour
    {
        /// <summary>
        /// Maps a reward category to the format string used for its text. Set calls Single on the
        /// categories array, so each category it needs must appear exactly once or the call throws.
        /// </summary>
        [Serializable]
        public class CategoryModel
        {
            public DailyRewardCategory category;

            public string unitName;
        }

        [Serializable]
        public class ViewState
        {
            public Sprite backgroundSprite;

            public Color textColor;

            public Color textOutlineColor;
        }

        public Image backgroundImage;

        public CategoryModel[] categories;

        public Image coinCompositeIconImage;

        public Sprite[] coinSprites;

        public GameObject compositeIconContainer;

        public TextMeshProUGUI dayText;

        public TextMeshProUGUI dayTextInnerText;

        public Image energyCompositeIconImage;

        public Sprite[] energySprites;

        public Image glowImage;

        public ViewState highlightViewState;

        public ViewState normalViewState;

        public TextMeshProUGUI rewardText;

        public TextMeshProUGUI rewardTextInnerText;

        public Image singleIconImage;

        private UIShiny _shinyEffect;

        public void Set(DailyRewardServiceModel value, bool highlight)
        {
            CategoryModel category;

            // When both are present, unitName is formatted with coins as {0} and energies as {1}.
            // The composite icon shows both sprites and the single icon is hidden.
            if (value.coins != null && value.energies != null) {
                category = System.Linq.Enumerable.Single(categories, categoryModel =>
                    categoryModel.category == DailyRewardCategory.CoinAndEnergy);
                rewardText.text = string.Format(category.unitName, value.coins.Value, value.energies.Value);

                if (compositeIconContainer) {
                    // An amount of n uses sprite n-1, clamped into the array. With three sprites,
                    // 1 coin picks index 0, 5 coins pick index 2, and 0 coins also pick index 0.
                    coinCompositeIconImage.sprite = coinSprites[Mathf.Clamp(value.coins.Value - 1, 0,
                        coinSprites.Length - 1)];
                    energyCompositeIconImage.sprite = energySprites[Mathf.Clamp(value.energies.Value - 1, 0,
                        energySprites.Length - 1)];

                    compositeIconContainer.gameObject.SetActive(true);
                }

                if (singleIconImage) {
                    singleIconImage.gameObject.SetActive(false);
                }
            } else if (value.coins != null) {
                category = System.Linq.Enumerable.Single(categories,
                    categoryModel => categoryModel.category == DailyRewardCategory.Coin);
                rewardText.text = string.Format(category.unitName, value.coins.Value);

                if (singleIconImage) {
                    singleIconImage.sprite = coinSprites[Mathf.Clamp(value.coins.Value - 1, 0,
                        coinSprites.Length - 1)];
                    singleIconImage.gameObject.SetActive(true);
                }

                if (compositeIconContainer) {
                    compositeIconContainer.gameObject.SetActive(false);
                }
            } else {
                category = System.Linq.Enumerable.Single(categories,
                    categoryModel => categoryModel.category == DailyRewardCategory.Energy);
                rewardText.text = string.Format(category.unitName, value.energies.Value);

                if (singleIconImage) {
                    singleIconImage.sprite = energySprites[Mathf.Clamp(value.energies.Value - 1, 0,
                        energySprites.Length - 1)];
                    singleIconImage.gameObject.SetActive(true);
                }

                if (compositeIconContainer) {
                    compositeIconContainer.gameObject.SetActive(false);
                }
            }

            var viewState = highlight ? highlightViewState : normalViewState;

            // The outline color goes to rewardText and the fill color goes to rewardTextInnerText.
            rewardText.color = viewState.textOutlineColor;
            rewardTextInnerText.color = viewState.textColor;
            backgroundImage.sprite = viewState.backgroundSprite;

            // Glow and shine are turned on only for the highlighted day.
            if (glowImage) {
                glowImage.gameObject.SetActive(highlight);
            }
            
            if (_shinyEffect) {
                _shinyEffect.enabled = highlight;
            }
        }

        private void Awake()
        {
            _shinyEffect = GetComponent<UIShiny>();
        }
    }
}
