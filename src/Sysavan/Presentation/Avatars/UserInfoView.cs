/*
 * Drives a user's profile widget: display name or guest id, avatar, experience bar, level and
 * score. Each sub-widget reference is optional: when one is missing, its property setter does
 * nothing and its getter returns a fallback. Setting a value also shows its container, so Set
 * makes every assigned part visible. Awake wires the button clicks once, and they are passed on as
 * onDisplayNameClick and onAvatarViewClick.
 */
using System;
using Sysavan.AvatarTest;
using Sysavan.Core;
using Sysavan.Core.Dialogs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.Presentation.Avatars
{
	public class UserInfoView : MonoBehaviour
	{
		[SerializeField] public UserAvatarView avatarView;
		[SerializeField] public Button avatarViewButton;
		[SerializeField] public GameObject avatarViewContainer;
		[SerializeField] public Button displayNameButton;
		[SerializeField] public DisplayNameView displayNameView;
		[SerializeField] public ProgressBar experienceBar;
		[SerializeField] public TextMeshProUGUI levelText;
		[SerializeField] public Transform levelTextContainer;
		[SerializeField] public TextMeshProUGUI scoreText;
		[SerializeField] public Transform scoreTextContainer;

		public event Action onAvatarViewClick;
		public event Action onDisplayNameClick;

		public string avatar
		{
			// Returns an empty string, not null, when no avatar view is assigned.
			get => avatarView ? avatarView.AvatarPartIds : "";
			set
			{
				if (avatarView)
				{
					avatarView.Set(value);
					avatarVisibility = true;
				}
			}
		}

		public bool avatarVisibility
		{
			// Unity's object-to-bool check treats a destroyed container as missing, so the result
			// is false.
			get => avatarViewContainer && avatarViewContainer.activeSelf;
			set
			{
				if (avatarViewContainer)
					avatarViewContainer.SetActive(value);
			}
		}

		public float experience
		{
			// -1 signals that no experience bar is assigned.
			get => experienceBar ? experienceBar.amount : -1;
			set
			{
				if (experienceBar)
				{
					experienceBar.amount = value;
					// The bar is shown even for a value of 0, so the fixed zero from
					// AccountItemView still displays an empty bar.
					experienceVisibility = true;
				}
			}
		}

		public bool experienceVisibility
		{
			get => experienceBar && experienceBar.gameObject.activeSelf;
			set
			{
				if (experienceBar)
					experienceBar.gameObject.SetActive(value);
			}
		}

		public string level
		{
			get => levelText ? levelText.text : null;
			set
			{
				if (levelText)
				{
					levelText.text = value;
					levelVisibility = true;
				}
			}
		}

		public bool levelVisibility
		{
			get => levelTextContainer && levelTextContainer.gameObject.activeSelf;
			set
			{
				if (levelTextContainer)
					levelTextContainer.gameObject.SetActive(value);
			}
		}

		public string score
		{
			get => scoreText ? scoreText.text : null;
			set
			{
				if (scoreText)
				{
					scoreText.text = value;
					scoreVisibility = true;
				}
			}
		}

		public bool scoreVisibility
		{
			get => scoreTextContainer && scoreTextContainer.gameObject.activeSelf;
			set
			{
				if (scoreTextContainer)
					scoreTextContainer.gameObject.SetActive(value);
			}
		}

		/// <summary>
		/// score defaults to 0, so callers that leave it out still show "0".
		/// </summary>
		public void Set(long userId, string displayName, string avatarPartIds, float normalizedExperience, int level,
			int score = 0)
		{
			displayNameView.Set(userId, displayName);
			experience = normalizedExperience;
			this.level = level.ToString();
			this.score = score.ToString();
			avatar = avatarPartIds;
		}

		private void Awake()
		{
			if (displayNameButton)
				displayNameButton.onClick.AddListener(() => { onDisplayNameClick?.Invoke(); });
			if (avatarViewButton)
				avatarViewButton.onClick.AddListener(() => { onAvatarViewClick?.Invoke(); });
		}

		[Serializable]
		public class DisplayNameView
		{
			[SerializeField] public TextMeshProUGUI displayNameText;
			[SerializeField] public TextMeshProUGUI guestLabelText;
			[SerializeField] public TextMeshProUGUI guestValueText;

			public string text
			{
				get
				{
					if (displayNameText && displayNameText.gameObject.activeSelf)
						return displayNameText.text;
					// The guest text is the label text followed by the id text, with no separator
					// added.
					return guestValueText ? guestLabelText.text + guestValueText.text : null;
				}
			}

			public void Set(long userId, string displayName)
			{
				// A null or empty name counts as a guest: the id fields are shown and the name is
				// hidden.
				var isAuthenticated = !string.IsNullOrEmpty(displayName);
				if (displayNameText)
				{
					displayNameText.gameObject.SetActive(isAuthenticated);
					displayNameText.text = displayName.StripSurrogatePairs();
				}

				if (guestValueText)
				{
					guestValueText.gameObject.SetActive(!isAuthenticated);
					// The id is written even for users with a display name; it is only hidden.
					guestValueText.text = userId.ToString();
				}

				if (guestLabelText)
					guestLabelText.gameObject.SetActive(!isAuthenticated);
			}
		}
	}
}
