/*
 * Shows one row of an active group game: a teammate beside an opponent, each with a user view and
 * two done marks that show how many of their games are finished.
 */
using Sysavan.Core.Views;
using Sysavan.Presentation.Avatars;
using System;
using UnityEngine;

namespace Sysavan.Presentation.HomePage.Groups.Games.Active
{
    public class GroupActiveGameMemberItemView : MonoBehaviour, IItemView
    {
        public GameObject opponentFirstGameDoneMark;
        public GameObject opponentSecondGameDoneMark;
        public UserInfoView opponentUserInfoView;

        public GameObject teammateFirstGameDoneMark;
        public GameObject teammateSecondGameDoneMark;
        public UserInfoView teammateUserInfoView;

        public void RegisterOnClick(Action onClick)
        {
        }

        public void Set(
            long teammateUserId,
            string teammateDisplayName,
            string teammateAvatarPartIds,
            int teammateLevel,
            int teammateFinishedGameCount,
            long opponentUserId,
            string opponentDisplayName,
            string opponentAvatarPartIds,
            int opponentLevel,
            int opponentFinishedGameCount
            )
        {
            teammateUserInfoView.Set(teammateUserId, teammateDisplayName, teammateAvatarPartIds, 0f, teammateLevel, 0);
            opponentUserInfoView.Set(opponentUserId, opponentDisplayName, opponentAvatarPartIds, 0f, opponentLevel, 0);

            // The counts fill the marks in order: 0 shows neither mark, 1 shows only the first,
            // and 2 or more show both.
            teammateFirstGameDoneMark.SetActive(teammateFinishedGameCount > 0);
            teammateSecondGameDoneMark.SetActive(teammateFinishedGameCount > 1);

            // The opponent's marks use the same thresholds as the teammate's.
            opponentFirstGameDoneMark.SetActive(opponentFinishedGameCount > 0);
            opponentSecondGameDoneMark.SetActive(opponentFinishedGameCount > 1);
        }
    }
}
