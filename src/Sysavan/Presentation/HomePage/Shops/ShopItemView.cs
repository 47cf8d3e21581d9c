/*
 * Fills one shop entry's display. Set looks up the one category model that matches the item's
 * category, then uses it to set the price and amount texts, their colors, the background, the icon
 * and an optional tag. RegisterOnClick wires the button on its own; neither method touches the
 * other's state, so they can be called in either order.
 */
using System;
using System.Linq;
using Sysavan.Core.Views;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace Sysavan.Presentation.HomePage.Shops
{
    public class ShopItemView : MonoBehaviour, IItemView
    {
        /// <summary>
        /// Per-category display settings; a blank unitName hides the amount text for that category.
        /// </summary>
        [Serializable]
        public class CategoryModel
        {
            public Sprite backgroundSprite;
            public ShopItemCategory category;
            public Sprite[] icons;
            public Color textColor;
            public Color textOutlineColor;
            public string unitName;
        }

        public TextMeshProUGUI amountText;
        public TextMeshProUGUI amountTextInnerText;
        public Image backgroundImage;
        public Button button;
        public CategoryModel[] categories;
        public Image iconImage;
        public Sprite mostEconomicalTagSprite;
        public Sprite mostPopularTagSprite;
        public TextMeshProUGUI priceText;
        public TextMeshProUGUI priceTextInnerText;
        public Image tagImage;
        public Sprite unsupportedItemSprite;

        public void RegisterOnClick(Action onClick)
        {
            // Clearing first makes each call replace the earlier callback rather than add to it,
            // so a reused view fires only the latest action.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => { onClick(); });
        }

        public void Set(int price, int amount, int iconId, ShopItemCategory shopItemCategory)
        {
            // Single throws if no model or more than one model matches, so categories must hold
            // exactly one entry for each category passed in.
            var categoryModel = categories.Single(categoryModel => categoryModel.category == shopItemCategory);
            var unitName = categoryModel.unitName;
            // A zero price shows one fixed text; any other price shows the number followed by a
            // fixed suffix word.
            priceText.text = price == 0 ? $"رایگان" : $"{price} {"تومان"}";
            if (string.IsNullOrWhiteSpace(unitName))
            {
                amountText.gameObject.SetActive(false);
            }
            else
            {
                amountText.text = $"{amount} {unitName}";
                amountText.gameObject.SetActive(true);
            }

            priceText.color = amountText.color = categoryModel.textOutlineColor;
            priceTextInnerText.color = amountTextInnerText.color = categoryModel.textColor;
            backgroundImage.sprite = categoryModel.backgroundSprite;
            // An iconId past the end of icons falls back to unsupportedItemSprite; with three
            // icons, iconId 3 shows the fallback.
            iconImage.sprite = iconId < categoryModel.icons.Length ? categoryModel.icons[iconId] : unsupportedItemSprite;
            // Only fitness-plan items with iconId 2 or 4 get a tag. Every other case clears the
            // sprite and hides the tag, so a reused view never keeps a stale one.
            if (shopItemCategory != ShopItemCategory.FitnessPlan)
            {
                tagImage.sprite = null;
                tagImage.gameObject.SetActive(false);
            }
            else if (iconId == 2)
            {
                tagImage.sprite = mostPopularTagSprite;
                tagImage.gameObject.SetActive(true);
            }
            else if (iconId == 4)
            {
                tagImage.sprite = mostEconomicalTagSprite;
                tagImage.gameObject.SetActive(true);
            }
            else
            {
                tagImage.sprite = null;
                tagImage.gameObject.SetActive(false);
            }
        }
    }
}
