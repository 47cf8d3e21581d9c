/*
 * Shows one group member in the player selection list, adding a selectable state to the features
 * of the search row. Set caches the CanvasGroup, fills user info, role and rank, then applies the
 * current-user, volunteer and selected flags. Selection is shown both by a mark sprite and by
 * dimming the whole row through the CanvasGroup alpha. Clicking any row except the current user's
 * toggles its selection before the list's callback runs.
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

namespace Sysavan.Presentation.HomePage.Groups.Games.SelectUsers
{
    [RequireComponent(typeof(CanvasGroup))]
    public class GroupGameSelectMemberItemView : MonoBehaviour,
        IItemView
    {
        /// <summary>
        /// Alpha applied to the whole row while it is deselected; a selected row uses 1.
        /// </summary>
        public float dimAlpha = 0.5f;
        public Button button;
        public GameObject currentUserTag;
        public Color currentUserTagColor;
        public TextMeshProUGUI groupRoleText;

        [Header("Volunteer")] public Sprite isNotVolunteerSprite;

        public Image isVolunteerImage;
        public Sprite isVolunteerSprite;

        [Header("SelectedMark")] public Sprite deselectedMarkSprite;

        public Image selectedMarkImage;
        public Sprite selectedMarkSprite;
        public TextMeshProUGUI rankText;
        public UserInfoView userInfoView;

        private CanvasGroup _canvasGroup;
        private bool _isVolunteer;
        /// <summary>
        /// Starts as true, but Set overwrites it every time it runs.
        /// </summary>
        private bool _selected = true;
        private Color? _defaultTargetColor;
        /// <summary>
        /// Reads the tag's active state; the first assignment also caches the button graphic's
        /// original colour in _defaultTargetColor so it can be restored later.
        /// </summary>
        public bool isCurrentUser
        {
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

        public bool selected
        {
            get => _selected;

            // Requires _canvasGroup, which Set fetches, so Set must have run before this is
            // assigned directly.
            set
            {
                _selected = value;
                _canvasGroup.alpha = value ? 1 : dimAlpha;
                selectedMarkImage.sprite = value ? selectedMarkSprite : deselectedMarkSprite;
            }
        }

        public void RegisterOnClick(Action onClick)
        {
            button.onClick.RemoveAllListeners();
            // The current user cannot toggle their own row, so it keeps whatever selection Set
            // gave it.
            if (isCurrentUser)
                return;

            // The toggle happens before onClick, so the caller's handler already sees the new
            // selection, for example when it recounts selected users.
            button.onClick.AddListener(() =>
            {
                selected = !selected;
                onClick();
            });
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
            bool isVolunteer,
            bool selected
        )
        {
            // Fetched here rather than in Awake, so it is guaranteed to be set before the selected
            // assignment below.
            if (!_canvasGroup)
                _canvasGroup = GetComponent<CanvasGroup>();

            userInfoView.Set(userId, displayName, avatarPartIds, 0, level, score);

            groupRoleText.text = groupRole.GetDisplayName();
            rankText.text = rank.ToString();

            this.isCurrentUser = isCurrentUser;
            this.isVolunteer = isVolunteer;
            this.selected = selected;
        }
    }
}
