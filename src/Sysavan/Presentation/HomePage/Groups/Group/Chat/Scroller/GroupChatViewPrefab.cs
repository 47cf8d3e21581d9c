/*
 * Serializable struct pairing a GroupEventType value with a GroupEventView reference.
 */
using Sysavan.Domain.Enums;
using Sysavan.Presentation.HomePage.Groups.Group.Chat.EventViews;
using UnityEngine;

namespace Sysavan.Presentation.HomePage.Groups.Group.Chat.Scroller
{
  [System.Serializable]
  public struct GroupChatViewPrefab
  {
    public GroupEventType type;
    public GroupEventView view;
  }
}
