/*
 * Fills one category's stats panel. SetStats gets the title and icon from the injected category
 * descriptor, then shows correct over total answers for each difficulty.
 */
using Sysavan.Presentation;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using static Sysavan.Services.Models.Users.UserStatsServiceOutput;

namespace Sysavan.Stats
{
    public class CategoryInformation : MonoBehaviour
    {
        public TextMeshProUGUI easyText;
        public TextMeshProUGUI hardText;
        public Image iconImage;
        public TextMeshProUGUI mediumText;
        public TextMeshProUGUI titleText;

        CategoryDescriptor _categoryDescriptor;

        [Inject]
        public void InjectServices(CategoryDescriptor categoryDescriptor)
        {
            _categoryDescriptor = categoryDescriptor;
        }

        public void SetStats(StatsModel stats)
        {
            var detail = _categoryDescriptor.Get(stats.category);
            titleText.text = detail.title;
            iconImage.sprite = detail.icon;
            // The total is correct plus incorrect answers: 7 correct and 3 incorrect shows "7 /
            // 10", and no answers shows "0 / 0".
            easyText.text = $"{stats.easyCorrectAnswers} / {stats.easyCorrectAnswers + stats.easyIncorrectAnswers}";
            mediumText.text = $"{stats.mediumCorrectAnswers} / {stats.mediumCorrectAnswers + stats.mediumIncorrectAnswers}";
            hardText.text = $"{stats.hardCorrectAnswers} / {stats.hardCorrectAnswers + stats.hardIncorrectAnswers}";
        }
    }
}
