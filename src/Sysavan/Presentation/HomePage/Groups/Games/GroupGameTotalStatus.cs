/*
 * Displays the current group against an opponent group, with an optional countdown and a click
 * action. EnableTimer and DisableTimer store a start time and a duration, and Update reads them
 * every frame to rewrite the remaining time. Awake calls DisableTimer, so the timer starts hidden
 * and idle until EnableTimer is called. Set forwards each side's badge, name and optional points
 * to its GroupGameInfoView.
 */
using Sysavan.Services.Infrastructure;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Color = UnityEngine.Color;

namespace Sysavan.Presentation.HomePage.Groups.Games
{
    public class GroupGameTotalStatus : MonoBehaviour
    {
        public Button button;
        public GroupGameInfoView currentGroup;
        public GroupGameInfoView opponentGroup;
        public RectTransform timerContainer;
        public TextMeshProUGUI timerText;

        // Members
        int _durationHours;
        /// <summary>
        /// Null means no countdown is running, and Update skips all its work while it is null.
        /// </summary>
        DateTime? _startDate;

        // Methods
        public void DisableTimer()
        {
            _startDate = null;
            _durationHours = 0;

            if (timerContainer)
            {
                timerContainer.gameObject.SetActive(false);
            }
        }

        // Methods
        public void EnableTimer(DateTime startDate, int durationHours)
        {
            _startDate = startDate;
            _durationHours = durationHours;

            if (timerContainer)
            {
                timerContainer.gameObject.SetActive(true);
            }
        }

        public void Set(int currentGroupBadgeId, string currentGroupDisplayName, int currentGroupTotalPoints, int opponentGroupBadgeId, string opponentGroupDisplayName, int opponentGroupTotalPoints)
        {
            currentGroup.Set(currentGroupBadgeId, currentGroupDisplayName, currentGroupTotalPoints);
            opponentGroup.Set(opponentGroupBadgeId, opponentGroupDisplayName, opponentGroupTotalPoints);
        }

        public void Set(int currentGroupBadgeId, string currentGroupDisplayName, int opponentGroupBadgeId, string opponentGroupDisplayName)
        {
            currentGroup.Set(currentGroupBadgeId, currentGroupDisplayName);
            opponentGroup.Set(opponentGroupBadgeId, opponentGroupDisplayName);
        }

        public void SetOnClickListener(Action listener)
        {
            if (!button)
            {
                return;
            }
            // Clearing first keeps repeated calls from stacking handlers, so a click runs only the
            // latest listener.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                listener.Invoke();
            });
        }

        // Unity
        void Awake()
        {
            DisableTimer();
        }

        void Update()
        {
            if (!_startDate.HasValue)
            {
                return;
            }

            // Remaining time is the duration minus the time elapsed since the start by server
            // clock; for example, a 24-hour duration started 22.5 hours ago leaves 1:30.
            var timeSpan = TimeSpan.FromHours(_durationHours) - (ServerTime.now - _startDate.Value);
            // Past the deadline the difference goes negative, so it is held at zero to show 0:00.
            if (timeSpan.Ticks < 0)
            {
                timeSpan = new TimeSpan(0, 0, 0);
            }

            timerText.text = "زمان باقی‌مانده: " + timeSpan.ToString(@"h\:mm");
        }
    }
}
