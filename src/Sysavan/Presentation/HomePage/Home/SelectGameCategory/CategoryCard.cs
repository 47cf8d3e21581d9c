/*
 * Clickable card for one game category, styled from CategoryDescriptor. Set stores the category
 * and applies its title, icon and background color.
 */
using System;
using Sysavan.Domain.Enums;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Home.SelectGameCategory
{
    public class CategoryCard : MonoBehaviour
    {
        public Image backgroundImage;
        public Button button;
        public Image iconImage;
        public TextMeshProUGUI titleText;

        CategoryDescriptor _categoryDescriptor;

        public Category category { get; private set; }

        public event Action<Category> onClick;

        [Inject]
        public void InjectServices(CategoryDescriptor categoryDescriptor)
        {
            _categoryDescriptor = categoryDescriptor;
        }

        public void Set(Category category)
        {
            this.category = category;
            var detail = _categoryDescriptor.Get(category);
            titleText.text = detail.title;
            iconImage.sprite = detail.icon;
            backgroundImage.color = detail.backgroundColor;
        }

        void Awake()
        {
            // The category is read at click time, not when the listener is wired, so the event
            // reports whatever category Set assigned last.
            button.onClick.AddListener(() => onClick?.Invoke(category));
        }
    }
}
