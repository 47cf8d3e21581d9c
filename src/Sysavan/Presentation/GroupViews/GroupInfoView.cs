/*
 * Fills a group summary panel with a name, badge, total score, member count and an optional online
 * count. Each value setter writes its label only when that label is assigned, then makes its
 * container visible, so a prefab can leave out any part. Set is the usual entry point and drives
 * all the setters in one call.
 */
using Sysavan.Core;
using TMPro;
using UnityEngine;

namespace Sysavan.Presentation.GroupViews {
    public class GroupInfoView : MonoBehaviour {
        public GroupBadgeView badgeView;

        public GameObject displayNameContainer;
        public TextMeshProUGUI displayNameText;
        private string _displayName;

        public GameObject memberCountContainer;

        public MemberCountState memberCountState;

        public TextMeshProUGUI memberCountText;
        private int _memberCount;

        public TextMeshProUGUI onlineMemberCountText;
        private int _onlineMemberCount;

        public GameObject totalScoreContainer;
        public TextMeshProUGUI totalScoreText;
        private int _totalScore;

        public int badge {
            // Returns -1 when no badge view is assigned.
            get => badgeView ? badgeView.badgeId : -1;
            set {
                if (badgeView) {
                    badgeView.Set(value);
                    badgeVisibility = true;
                }
            }
        }

        public bool badgeVisibility {
            get => badgeView && badgeView.gameObject.activeSelf;
            set {
                if (badgeView) {
                    badgeView.gameObject.SetActive(value);
                }
            }
        }

        public string displayName {
            get => _displayName;
            set {
                if (displayNameText) {
                    // Surrogate pairs are stripped before the name is stored and shown. With no
                    // displayNameText, the stored name is not updated either.
                    displayNameText.text = _displayName = value.StripSurrogatePairs();
                    displayNameVisibility = true;
                }
            }
        }

        public bool displayNameVisibility {
            get => displayNameContainer && displayNameContainer.activeSelf;
            set {
                if (displayNameContainer) {
                    displayNameContainer.SetActive(value);
                }
            }
        }

        public int memberCount {
            get => _memberCount;
            set {
                if (memberCountText) {
                    // _memberCount is stored only when the label exists, so without a label the
                    // getter keeps its old value.
                    _memberCount = value;

                    // For 12 members, MemberCount gives "12", MemberAndMaxMemberCount gives
                    // "12/50", and OnlineMemberAndMemberCount gives "/12", so the online count in
                    // onlineMemberCountText can stand before it. Any other state leaves the text
                    // unchanged but still shows the container.
                    switch (memberCountState) {
                        case MemberCountState.MemberCount:
                            memberCountText.text = _memberCount.ToString();
                            break;
                        case MemberCountState.MemberAndMaxMemberCount:
                            memberCountText.text = $"{_memberCount}/50";
                            break;
                        case MemberCountState.OnlineMemberAndMemberCount:
                            memberCountText.text = $"/{_memberCount}";
                            break;
                    }

                    memberCountVisibility = true;
                }
            }
        }

        public bool memberCountVisibility {
            get => memberCountContainer && memberCountContainer.activeSelf;
            set {
                if (memberCountContainer) {
                    memberCountContainer.SetActive(value);
                }
            }
        }

        public int onlineMemberCount {
            get => _onlineMemberCount;
            set {
                if (onlineMemberCountText) {
                    _onlineMemberCount = value;

                    // A negative count hides the label and returns early, keeping the previous
                    // text, while _onlineMemberCount still records the negative value.
                    onlineMemberCountText.gameObject.SetActive(value >= 0);

                    if (value < 0) {
                        return;
                    }

                    onlineMemberCountText.text = _onlineMemberCount.ToString();
                }
            }
        }

        public int totalScore {
            get => _totalScore;
            set {
                if (totalScoreText) {
                    _totalScore = value;
                    totalScoreText.text = _totalScore.ToString();
                    totalScoreVisibility = true;
                }
            }
        }

        public bool totalScoreVisibility {
            get => totalScoreContainer && totalScoreContainer.activeSelf;
            set {
                if (totalScoreContainer) {
                    totalScoreContainer.SetActive(value);
                }
            }
        }

        public void Set(string displayName, int badgeId, int totalScore, int memberCount, int onlineMemberCount = -1) {
            this.displayName = displayName.StripSurrogatePairs();
            this.totalScore = totalScore;
            this.memberCount = memberCount;

            // The default of -1 means no online count was given, so the label is left as it was.
            // As a result, Set never reaches the setter's hiding branch.
            if (onlineMemberCount > -1) {
                this.onlineMemberCount = onlineMemberCount;
            }

            // Badge is assigned last, and it also makes the badge visible when a badge view
            // exists.
            badge = badgeId;
        }
    }
}
