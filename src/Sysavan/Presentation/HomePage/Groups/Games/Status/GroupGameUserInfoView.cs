/*
 * Extends the user info panel with a row of star images and a clickable stars button. The params
 * overload unpacks a params object into the full Set. The full Set names and draws the user,
 * rebinds the button, and picks each star's visibility and sprite.
 */
using System;
using Sysavan.Presentation.Avatars;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.Presentation.HomePage.Groups.Games.Status
{
    public class GroupGameUserInfoView : UserInfoView
    {
        public Sprite starEmptySprite;

        public Sprite starFullSprite;

        public Sprite starHalfSprite;
        public Image[] starImages;

        public Button starsButton;

        public RectTransform starsContainer;

        public void Set(GroupGameUserInfoViewParams parameters, Action onStarsClick)
        {
            Set(parameters.userId, parameters.displayName, parameters.avatarPartIds,
                parameters.halfStars, parameters.fullStars, parameters.starCount, onStarsClick);
        }

        public void Set(long userId, string displayName,
            string avatarPartIds, int halfStars, int fullStars, int starCount, Action onStarsClick)
        {
            // Old listeners are removed first, so each Set leaves exactly one click handler even
            // when the view is reused.
            starsButton.onClick.RemoveAllListeners();
            starsButton.onClick.AddListener(() => { onStarsClick(); });
            displayNameView.Set(userId, displayName);
            avatar = avatarPartIds;

            // The first starCount images are shown. Among them, the first halfStars get the half
            // sprite, the next fullStars get the full sprite and the rest get the empty one. With
            // starCount 3, halfStars 1 and fullStars 1, the row reads half, full, empty.
            for (var i = 0; i < starImages.Length; i++)
            {
                starImages[i].gameObject.SetActive(i < starCount);
                if (i == starCount)
                    continue;
                if (!starImages[i].gameObject.activeSelf)
                    continue;

                if (halfStars > i)
                    starImages[i].sprite = starHalfSprite;
                else if (fullStars + halfStars > i)
                    starImages[i].sprite = starFullSprite;
                else
                    starImages[i].sprite = starEmptySprite;
            }
        }
    }
}
