/*
 * Serialized table of group badges, each a background and an icon sprite. Get treats the id as a
 * zero-based array index, so ids must lie in 0..groupBadges.Length-1.
 */
using System;
using UnityEngine;

namespace Sysavan.Presentation.GroupViews {
    [Serializable]
    public class GroupBadgeDescriptor {
        public GroupBadge[] groupBadges;

        #region Struct Declarations
        [Serializable]
        public struct GroupBadge {
            public Sprite backgroundSprite;
            public Sprite iconSprite;
        }
        #endregion

        public GroupBadge Get(int id) {
            return groupBadges[id];
        }
    }
}
