/*
 * Animates an experience bar from the player's current level and experience to the values after a
 * reward. Set computes the final level and leftover experience and draws the starting state.
 * StartProgress, called after Set, then fills the bar level by level and finally invokes the
 * onDone callback.
 */
using System;
using System.Collections;
using System.Linq;
using Sysavan.Core.Dialogs;
using Sysavan.Services;
using TMPro;
using UnityEngine;
using Zenject;

namespace Sysavan.Presentation.HomePage.Home.GameReward
{
    public class ExperienceBar : MonoBehaviour
    {
        public ProgressBar progressBar;
        public TextMeshProUGUI levelText;
        public float secondsPerLevel = 1;

        ILevelsService _levelsService;
        int _experience;
        int _level;
        Action _onDone;

        public int newExperience { get; private set; }
        public int newLevel { get; private set; }

        [Inject]
        public void InjectServices(ILevelsService levelsService)
        {
            _levelsService = levelsService;
        }

        public void Set(int currentExperience, int givenExperience, int currentLevel, Action onDone)
        {
            _experience = currentExperience;
            _level = currentLevel;
            _onDone = onDone;
            newExperience = currentExperience + givenExperience;
            newLevel = currentLevel;
            // Levels up while a next level exists and the experience fills the current level.
            // Example: at level 3 (capacity 100) with level 4 at capacity 150, 80 plus 200 gives
            // 280, then 180 at level 4, then 30 at level 5, provided levels 4 and 5 exist. At the
            // last level the loop stops, so the experience may exceed that level's capacity.
            while (HasLevel(newLevel + 1) && newExperience >= _levelsService.GetExperienceCapacity(newLevel))
                newExperience -= _levelsService.GetExperienceCapacity(newLevel++);
            Show(_level, _experience);
        }

        public void StartProgress()
        {
            StartCoroutine(Progress());
        }

        bool HasLevel(int level) => _levelsService.levels.Any(l => l.level == level);

        void Show(int level, float experience)
        {
            levelText.text = level.ToString();
            // The fill fraction is experience over the level's capacity; for example, 30 of 150
            // gives 0.2.
            progressBar.amount = experience / _levelsService.GetExperienceCapacity(level);
        }

        IEnumerator Progress()
        {
            for (var level = _level; level <= newLevel; level++)
            {
                // The first level starts from the current experience and later levels start from
                // 0. The last level ends at the leftover experience and earlier ones end at full
                // capacity, each taking about secondsPerLevel seconds.
                float from = level == _level ? _experience : 0;
                float to = level == newLevel ? newExperience : _levelsService.GetExperienceCapacity(level);
                for (float t = 0; t < 1; t += Time.deltaTime / secondsPerLevel)
                {
                    Show(level, Mathf.Lerp(from, to, t));
                    yield return null;
                }
                // Snaps to the exact end value, since the last frame inside the loop used a t
                // below 1.
                Show(level, to);
            }
            _onDone?.Invoke();
        }
    }
}
