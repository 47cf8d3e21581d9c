/*
 * Result popup showing the coins, score and experience that a finished game gave. In
 * non-progressive mode it shows signed numbers only. In progressive mode it hides the experience
 * text's parent and shows the ExperienceBar, and playingProgressAnimation stays true until the bar
 * reports its animation done. StartProgress begins that animation and is called by the owner once
 * the popup is visible.
 */
using Sysavan.Presentation.Audios;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.Presentation.HomePage.Home.GameReward
{
    public class GameRewardPopup : MonoBehaviour
    {
        public TextMeshProUGUI coinsText;
        public ExperienceBar experienceBar;
        public TextMeshProUGUI experienceText;
        public Button OkButton;
        public TextMeshProUGUI scoreText;

        bool _progressiveMode;

        public bool playingProgressAnimation { get; private set; }

        /// <summary>
        /// Switching the mode swaps which of the two experience displays is visible.
        /// </summary>
        public bool progressiveMode
        {
            get => _progressiveMode;
            set
            {
                _progressiveMode = value;
                experienceBar.gameObject.SetActive(value);
                experienceText.transform.parent.gameObject.SetActive(!value);
            }
        }

        public void RegisterOkButtonEventHandler(Action callback)
        {
            // Clearing first means that calling this again replaces the handler rather than
            // stacking handlers.
            OkButton.onClick.RemoveAllListeners();
            OkButton.onClick.AddListener(() =>
            {
                callback();
                AudioPlayer.instance.Play("AudioClick");
            });
        }

        public void SetAsNonProgressiveMode(int coins, int score, int experienceAmount)
        {
            progressiveMode = false;
            playingProgressAnimation = false;
            coinsText.text = PrefixNumberSign(coins);
            scoreText.text = PrefixNumberSign(score);
            experienceText.text = PrefixNumberSign(experienceAmount);
        }

        public void SetAsProgressiveMode(int coins, int score, int currentExperience, int givenExperience, int currentLevel)
        {
            progressiveMode = true;
            playingProgressAnimation = true;

            coinsText.text = PrefixNumberSign(coins);
            scoreText.text = PrefixNumberSign(score);

            experienceBar.Set(currentExperience, givenExperience, currentLevel,
                () => playingProgressAnimation = false);
        }

        public void StartProgress()
        {
            experienceBar.StartProgress();
        }

        /// <summary>
        /// Adds a plus sign only to positive values: 5 gives "+5", while 0 gives "0" and -3 gives
        /// "-3".
        /// </summary>
        string PrefixNumberSign(int value)
        {
            if (value > 0)
                return $"+{value}";
            else
                return value.ToString();
        }
    }
}
