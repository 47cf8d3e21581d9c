/*
 * Shows a group badge. Assigning badgeId looks the id up in the injected GroupBadgeDescriptor and
 * copies its icon and background sprites into the two images, so the descriptor must be set before
 * any id is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.GroupViews {
    public class GroupBadgeView : MonoBehaviour {
        public Image backgroundImage;

        public Image iconImage;

        private int _badgeId;

        public int badgeId {
            get => _badgeId;
            set {
                _badgeId = value;

                var groupBadge = groupBadgeDescriptor.Get(_badgeId);

                iconImage.sprite = groupBadge.iconSprite;
                backgroundImage.sprite = groupBadge.backgroundSprite;
            }
        }

        public GroupBadgeDescriptor groupBadgeDescriptor;

        [Inject]
        public void InjectServices(GroupBadgeDescriptor groupBadgeDescriptor) {
            this.groupBadgeDescriptor = groupBadgeDescriptor;
        }

        public virtual void Set(int badgeId) {
            this.badgeId = badgeId;
        }
    }
}
