/*
 * Holds the plain rank and group models and the recycled scroller cell that shows one ranked user.
 * The list controller injects each cell once, wires its onClick, then calls Set. Set fills the
 * rank label, medal sprite, donation text and embedded user info view, and re-registers the button
 * listener.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Sysavan.Presentation.Avatars;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Zenject;

namespace Sysavan.Presentation.HomePage.Dialogs {

    public class RankModel {
        public string AvatarPartIds;
        public string DisplayName;
        public int Donate;
        public int Level;
        public int Rank;
        public int Score;
        public long UserId;
        public bool IsMyUser;
    }
    
    public class GroupModel {
        public int Badge;
        public long Id;
        public int MemberCount;
        public int Rank;
        public string Title;
        public int TotalScore;
        public int Wins;
        public bool IsMyGroup;
    }

    public class RankingItemView : EnhancedScrollerCellView {
        /// <summary>
        /// This list is static, so one list of four flags is shared by every cell. RestGetsPage
        /// sets them all back to false.
        /// </summary>
        public static List<bool> GetsPage = new List<bool> {
            false, false, false, false
        };

        public System.Action<RankingItemView> onClick;
        public UnityEngine.UI.Image RankImage;
        public Image Background;
        public TextMeshProUGUI Donate;
        public Sprite Empty;
        public Sprite Gold;

        public Sprite Silver;
        public Sprite Bronze;
        public Button Button;
        public TextMeshProUGUI Index;
        public UserInfoView userInfoView;
        public Color SelfColor;

        private bool _injected = false;
        
        /// <summary>
        /// The flag keeps a reused cell from being injected again each time the scroller hands it
        /// out.
        /// </summary>
        public void Inject(DiContainer diContainer) {
            if (_injected) return;
            diContainer.InjectGameObject(gameObject);
            _injected = true;
        }

        public static void RestGetsPage() {
            for (int i = 0; i < GetsPage.Count; i++) {
                GetsPage[i] = false;
            }
        }

        public void SetColorBackground(bool isMyUser) {
            Background.color = isMyUser ? SelfColor : Color.white;
        }

        public void RegisterOnClick() {
            // Old listeners are removed first, so a cell that is set many times still fires
            // onClick once per press.
            Button.onClick.RemoveAllListeners();
            Button.onClick.AddListener(() => {
                onClick?.Invoke(this);
            });
        }

        public void Set(int rank, long userId, string displayName, string avatarPartIds, int level, int score,
            int donate, bool isMyUser) {
            Donate.text = "اهدا: " + donate;
            SetColorBackground(isMyUser);
            Index.text = rank.ToString();
            // Ranks 1, 2 and 3 get gold, silver and bronze. Any other rank, including 0 or a
            // negative one, gets the Empty sprite.
            switch (rank) {
                case 1:
                    RankImage.sprite = Gold;
                    break;
                case 2:
                    RankImage.sprite = Silver;
                    break;
                case 3:
                    RankImage.sprite = Bronze;
                    break;
                default:
                    RankImage.sprite = Empty;
                    break;
            }

            // Passes 0 for the fourth user info argument. isMyUser only affects the background
            // color.
            userInfoView.Set(userId, displayName, avatarPartIds, 0, level, score);
            RegisterOnClick();
        }
    }
}
