/*
 * Displays one finished group game in a history list. Set forwards both groups' badges, names and
 * points to a shared total-status view. It picks a won, lost or tied label and colour pair from
 * the point difference, and stores the end time. Every frame, Update rewrites the end-time text as
 * elapsed time against the server clock, so the shown age keeps advancing without further calls.
 * RegisterOnClick wires the row's button to a caller-supplied action.
 */
using System;
using Sysavan.Core.Views;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Sysavan.Presentation.HomePage.Groups.Games.History
{
    public class GroupGameHistoryItemView : MonoBehaviour,
        IItemView
    {
        public Button button;
        public Color lostForegroundColor;
        public Color lostOutlineColor;
        public TextMeshProUGUI endTimeText;
        public TextMeshProUGUI resultText;
        public TextMeshProUGUI resultTextForeground;
        public TextMeshProUGUI resultTextOutline;
        public Color tiedForegroundColor;
        public Color tiedOutlineColor;
        public GroupGameTotalStatus totalStatus;
        public Color wonForegroundColor;
        public Color wonOutlineColor;
        private DateTime _endTime;
        
        /// <summary>
        /// Clears earlier listeners first so a reused row never fires a previous item's callback. A
        /// null onClick is tolerated and makes clicks do nothing.
        /// </summary>
        public void RegisterOnClick(Action onClick)
        {
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => { onClick?.Invoke(); });
        }

        public void Set(
            int currentGroupBadgeId,
            string currentGroupDisplayName,
            int currentGroupTotalPoints,
            int opponentGroupBadgeId,
            string opponentGroupDisplayName,
            int opponentGroupTotalPoints,
            DateTime endTime
        )
        {
            totalStatus.Set(
                currentGroupBadgeId,
                currentGroupDisplayName,
                currentGroupTotalPoints,
                opponentGroupBadgeId,
                opponentGroupDisplayName,
                opponentGroupTotalPoints
            );

            _endTime = endTime;

            // A positive value means the current group scored more. For example, 12 against 9
            // gives 3 and selects the won label and colours, while equal points fall through to
            // the tied branch.
            var diff = currentGroupTotalPoints - opponentGroupTotalPoints;

            if (diff > 0)
            {
                resultText.text = "بردین";
                resultTextOutline.color = wonOutlineColor;
                resultTextForeground.color = wonForegroundColor;
            }
            else if (diff < 0)
            {
                resultText.text = "باختین";
                resultTextOutline.color = lostOutlineColor;
                resultTextForeground.color = lostForegroundColor;
            }
            else
            {
                resultText.text = "برابر";
                resultTextOutline.color = tiedOutlineColor;
                resultTextForeground.color = tiedForegroundColor;
            }
        }

        /// <summary>
        /// Runs every frame and formats the end time stored by Set. Before Set is called, _endTime
        /// still holds the default DateTime value.
        /// </summary>
        private void Update()
        {
            endTimeText.text = _endTime.ToPersianElapsedTimeString(ServerTime.now);
        }
    }
}
