/*
 * One row of the group ranking scroller. It draws a group through the embedded GroupItemView,
 * shows its rank and win count, shows a medal sprite for the top three ranks, and forwards clicks
 * to onClick. The scroller reuses rows, so Inject does its work only once per row, and Set rebinds
 * everything for the new model each time.
 */
using Sysavan.Presentation.GroupViews;
using Sysavan.Presentation.HomePage.Dialogs;
using Sysavan.Presentation.HomePage.Groups.Browse.Search;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using System;

namespace Sysavan.Presentation.HomePage.Groups.Ranking
{
    public class GroupRankingItemView : EnhancedScrollerCellView
    {
        public GroupItemView groupItemView;
        public TextMeshProUGUI winsText;
        public Action<GroupRankingItemView> onClick;

        public Image ImageRanking;
        public Sprite Empty;
        public Sprite Gold;
        public Sprite Silver;
        public Sprite Bronze;
        public TextMeshProUGUI Index;

        DiContainer _diContainer;
        GroupBadgeDescriptor _groupBadgeDescriptor;
        bool _injected;
        int _wins;

        /// <summary>
        /// Setting wins also rewrites winsText.
        /// </summary>
        public int wins
        {
            get => _wins;
            private set
            {
                _wins = value;
                winsText.text = value.ToString();
            }
        }

        public void Inject(DiContainer diContainer, GroupBadgeDescriptor groupBadgeDescriptor)
        {
            // Reused rows reach this on every bind; the flag makes injection and badge assignment
            // happen only once.
            if (_injected)
                return;
            diContainer.InjectGameObject(gameObject);

            _groupBadgeDescriptor = groupBadgeDescriptor;
            _injected = true;
        }

        public void Set(GroupModel model)
        {
            // The badge descriptor is assigned before groupItemView.Set draws the group.
            groupItemView.groupInfoView.badgeView.groupBadgeDescriptor = _groupBadgeDescriptor;
            groupItemView.Set(model.Id, model.Title, model.MemberCount, model.TotalScore, model.Badge, model.IsMyGroup);

            // Old listeners are removed first; otherwise a reused row would keep adding handlers
            // and fire once for every earlier bind.
            groupItemView.button.onClick.RemoveAllListeners();
            groupItemView.button.onClick.AddListener(() => onClick?.Invoke(this));
            Index.text = model.Rank.ToString(); 
            wins = model.Wins;

            // Ranks 1, 2 and 3 get gold, silver and bronze; rank 4 or any other value shows the
            // Empty sprite.
            switch (model.Rank)
            {
                case 1: ImageRanking.sprite = Gold; break;
                case 2: ImageRanking.sprite = Silver; break;
                case 3: ImageRanking.sprite = Bronze; break;
                default: ImageRanking.sprite = Empty; break;
            }
        }
    }
}
