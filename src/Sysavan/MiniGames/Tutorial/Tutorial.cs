/*
 * Shows a one-screen tutorial for a mini-game category and, when it is dismissed, ends the current
 * question. CreateTutorial fills the text from the category and shows the panel. The OK button,
 * wired in Awake, calls Close, which hides the panel, clears QuestionUI.IsPlaying and then closes
 * the question screen.
 */
using Sysavan.Domain.Enums;
using Sysavan.Presentation.HomePage.Home.Questions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.MiniGames.Tutorial
{
    public class Tutorial : MonoBehaviour
    {
        /// <summary>
        /// Question screen that Close stops and closes; it must be assigned, since Close
        /// dereferences it.
        /// </summary>
        public QuestionUI QuestionUI;
        public TextMeshProUGUI Text;
        public Button OkButton;

        private void Awake()
        {
            OkButton.onClick.AddListener(Close);
        }

        /// <summary>
        /// Can be called while the panel is already shown; it then only replaces the text.
        /// </summary>
        public void CreateTutorial(Category category)
        {
            Text.text = Description(category);
            gameObject.SetActive(true);
        }

        public void Close()
        {
            gameObject.SetActive(false);
            // IsPlaying is cleared before QuestionUI.Close runs, so that method already sees the
            // question as not playing.
            QuestionUI.IsPlaying = false;
            QuestionUI.Close();
        }

        /// <summary>
        /// Maps a category to its fixed instruction text. Nine categories have their own text, and
        /// every other value falls to the shared default text.
        /// </summary>
        private static string Description(Category category)
        {
            switch (category)
            {
                case Category.MemoryMatrix:
                    return "جای خانه‌هایی را که نشان داده می‌شوند به خاطر بسپار و پس از پنهان شدن، همان خانه‌ها را انتخاب کن.";
                case Category.MemoryMatch:
                    return "کارت‌ها را دوتا دوتا برگردان و جفت تصویرهای یکسان را پیدا کن.";
                case Category.MemoryWheel:
                    return "تصویرهای چرخ را به خاطر بسپار و تصویرهایی را که بعد به چرخ اضافه می‌شوند انتخاب کن.";
                case Category.TripleAddends:
                    return "سه عدد را انتخاب کن که جمعشان برابر عدد خواسته‌شده باشد.";
                case Category.Dissimilar:
                    return "تصویری را که با بقیه فرق دارد پیدا کن.";
                case Category.Maximum:
                    return "تصویری را که بیشتر از همه تکرار شده پیدا کن.";
                case Category.Symmetry:
                    return "قرینهٔ نقطه‌ها را نسبت به خط‌های تقارن پیدا کن و روی آن‌ها بزن.";
                case Category.WordTable:
                    return "انگشتت را روی حروف جدول بکش و کلمه‌های پنهان را پیدا کن.";
                case Category.MakeWord:
                    return "حروف را به هم وصل کن و سه کلمهٔ درست بساز.";
                default:
                    return "از میان چهار گزینه، پاسخ درست را پیش از پایان زمان انتخاب کن.";
            }
        }
    }
}
