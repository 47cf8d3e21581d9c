/*
 * Turns a user-info row into a clickable list item: clicks go to one supplied callback, and
 * account data is passed to a UserInfoView with experience fixed at zero.
 */
using System;
using Sysavan.Core.Views;
using Sysavan.Presentation.Avatars;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.Presentation.Account
{
	public class AccountItemView : MonoBehaviour, IItemView
	{
		[SerializeField] public Button button;
		[SerializeField] public UserInfoView userInfoView;

		public void RegisterOnClick(Action onClick)
		{
			// Clearing old listeners first keeps only one callback attached when the item is
			// reused.
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(() => { onClick(); });
		}

		public void Set(long userId, string displayName, string avatarPartIds, int level, int score)
		{
			userInfoView.Set(userId, displayName, avatarPartIds, 0, level, score);
		}
	}
}
