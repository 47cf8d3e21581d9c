/*
 * Extends the shared user info view with a points label. It can also fill the view with the
 * injected UnspecifiedCompetitor's name and avatar instead of a real user's, so InjectServices
 * must run before SetAsUnspecifiedCompetitor.
 */
using Sysavan.Presentation.HomePage;
using TMPro;
using UnityEngine;
using Zenject;

namespace Sysavan.Presentation.Avatars {
    public class GameStatusAvatarView : UserInfoView {
        public TextMeshProUGUI pointsText;
        public Transform pointsTextContainer;

        public string points {
            get => pointsText ? pointsText.text : null;
            // Writing points also shows its container. With no pointsText assigned, the write is
            // ignored and the getter returns null.
            set {
                if (pointsText) {
                    pointsText.text = value;
                    pointsVisibility = true;
                }
            }
        }

        public bool pointsVisibility {
            get => pointsTextContainer && pointsTextContainer.gameObject.activeSelf;
            set {
                if (pointsTextContainer) {
                    pointsTextContainer.gameObject.SetActive(value);
                }
            }
        }

        private UnspecifiedCompetitor _unspecifiedCompetitor;

        [Inject]
        public void InjectServices(UnspecifiedCompetitor unspecifiedCompetitor) {
            _unspecifiedCompetitor = unspecifiedCompetitor;
        }

        /// <summary>
        /// Passes 0 for the two extra base arguments, then sets points, which also turns the points
        /// container on.
        /// </summary>
        public void Set(long userId, string displayName, string avatarPartIds, int level, int points) {
            Set(userId, displayName, avatarPartIds, 0, level, 0);
            this.points = points.ToString();
        }

        /// <summary>
        /// Hides level, experience, score and points so that only the name and avatar remain.
        /// </summary>
        public void SetAsUnspecifiedCompetitor() {
            displayNameView.Set(_unspecifiedCompetitor.id, _unspecifiedCompetitor.displayName);
            avatarView.Set(_unspecifiedCompetitor.avatarPartIds);
            levelVisibility = false;
            experienceVisibility = false;
            scoreVisibility = false;
            pointsVisibility = false;
        }
    }
}
