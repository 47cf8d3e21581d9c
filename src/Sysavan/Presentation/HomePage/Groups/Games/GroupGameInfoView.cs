/*
 * Shows one group's badge, display name and, where a points label is wired, its total points; the
 * two-argument Set leaves any points label untouched.
 */
using Sysavan.Presentation.GroupViews;
using TMPro;
using UnityEngine;

namespace Sysavan.Presentation.HomePage.Groups.Games
{
    public class GroupGameInfoView : MonoBehaviour
    {
        public GroupBadgeView badgeView;
        public TextMeshProUGUI displayNameText;
        public TextMeshProUGUI totalPointsText;

        public void Set(int badgeId, string displayName, int totalPoints)
        {
            badgeView.Set(badgeId);
            displayNameText.text = displayName;
            // The points label is optional; without it the points are dropped.
            if (totalPointsText)
            {
                totalPointsText.text = totalPoints.ToString();
            }
        }

        public void Set(int badgeId, string displayName)
        {
            badgeView.Set(badgeId);
            displayNameText.text = displayName;
        }
    }
}
