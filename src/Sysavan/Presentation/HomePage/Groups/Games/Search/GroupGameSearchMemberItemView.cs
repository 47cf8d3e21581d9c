/*
 * Shows one group member in the list displayed while a group game search runs. Set passes the
 * user's identity and stats to a shared user-info view, writes the role name and rank, then
 * applies the current-user and volunteer flags through their properties. The current-user flag
 * both toggles a tag and recolours the button's target graphic. RegisterOnClick also reads that
 * flag to decide whether the row gets a click listener at all.
 */
using System;
using Sysavan.Core.Attributes;
using Sysavan.Core.Views;
using Sysavan.Domain.Enums;
using Sysavan.Presentation.Avatars;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Sysavan.Presentation.HomePage.Groups.Games.Search
{
    public class GroupGameSearchMemberItemView : MonoBehaviour,
        IItemView
    {
        public Button button;
        public GameObject currentUserTag;
        public Color currentUserTagColor;
        public TextMeshProUGUI groupRoleText;

        [Header("Volunteer")] public Sprite isNotVolunteerSprite;

        public Image isVolunteerImage;
        public Sprite isVolunteerSprite;
        public TextMeshProUGUI rankText;
        public UserInfoView userInfoView;
        private bool _isVolunteer;
        /// <summary>
        /// Holds the button graphic's colour from before the first isCurrentUser assignment, so
        /// setting the flag back to false restores it instead of keeping the highlight.
        /// </summary>
        private Color? _defaultTargetColor;
        public bool isCurrentUser
        {
            // Reads the tag's active state rather than a field, so the tag object is the only
            // record of this flag.
            get => currentUserTag.activeSelf;
            set
            {
                currentUserTag.SetActive(value);
                if (!_defaultTargetColor.HasValue)
                    _defaultTargetColor = button.targetGraphic.color;
                button.targetGraphic.color = value ? currentUserTagColor : _defaultTargetColor.Value;
            }
        }

        public bool isVolunteer
        {
            get => _isVolunteer;
            set
            {
                _isVolunteer = value;
                isVolunteerImage.sprite = value ? isVolunteerSprite : isNotVolunteerSprite;
            }
        }

        public void RegisterOnClick(Action onClick)
        {
            button.onClick.RemoveAllListeners();
            // The current user's row gets no listener and stays inert. The check uses whatever Set
            // last applied, so Set must run first for it to describe this row.
            if (isCurrentUser)
                return;

            button.onClick.AddListener(() => { onClick(); });
        }

        public void Set(
            long userId,
            string displayName,
            string avatarPartIds,
            int level,
            int score,
            GroupRole groupRole,
            int rank,
            bool isCurrentUser,
            bool isVolunteer
        )
        {
            userInfoView.Set(userId, displayName, avatarPartIds, 0, level, score);

            groupRoleText.text = groupRole.GetDisplayName();
            rankText.text = rank.ToString();

            this.isCurrentUser = isCurrentUser;
            this.isVolunteer = isVolunteer;
        }
    }
}
