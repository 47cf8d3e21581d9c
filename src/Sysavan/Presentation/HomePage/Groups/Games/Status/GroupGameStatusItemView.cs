/*
 * Renders one category row of a group game's status: the category's icon and title, a play button,
 * and a list of subrounds that each pair a teammate's result with a competitor's. Set fills these
 * from a GroupGameStatusItemModel. AddItems walks the subrounds in order and keeps running maxima
 * of finished teammate and competitor star counts, so each row's stars are split into half and
 * full stars against the best earlier finished round. The list view is built once and reused, so
 * later Set calls update rows by subround id instead of adding duplicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sysavan.Core.Views;
using Sysavan.Domain.Enums;
using Sysavan.Services;
using Sysavan.Services.Models.GroupGames;
using Sysavan.Services.Models.GroupGames.Users;
using Zenject;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.Presentation.HomePage.Groups.Games.Status
{
    public class GroupGameStatusItemView : MonoBehaviour, IItemView
    {
        public Image categoryImage;
        public TextMeshProUGUI categoryText;
        public GroupGameStatusItemViewPlayButton playButton;

        private IAccountService _accountService;
        private CategoryDescriptor _categoryDescriptor;

        private DiContainer _diContainer;

        private IGroupGameService _groupGameService;

        /// <summary>
        /// Replaced on every Set. The list view's bind delegate reads this field when a star is
        /// clicked, so the latest callback is the one used.
        /// </summary>
        private Action<(Category category, long roundId, long userId)> _onStarsClick;
        private GroupGameStatusViewMode _viewMode;

        [Header("ListView")]
        // for a list of UI items you'll need to supply a prefab...
        public GroupGameStatusSubroundView itemViewPrefab;
        // ...and a transform where the items will be parented in the hierarchy.
        public Transform listViewContainer;

        /// <summary>
        /// Created once by InitializeListView; AddItems matches its rows to subrounds by id.
        /// </summary>
        private ListView<GroupGameStatusSubroundModel, GroupGameStatusSubroundView> _listView;

        [Inject]
        public void InjectServices(CategoryDescriptor categoryDescriptor, DiContainer diContainer,
            IAccountService accountService, IGroupGameService groupGameService)
        {
            _categoryDescriptor = categoryDescriptor;
            _diContainer = diContainer;
            _accountService = accountService;
            _groupGameService = groupGameService;
        }

        public void RegisterOnClick(Action onClick)
        {
        }

        public void Set(IList<UserModel> users, GroupGameStatusItemModel dataModel, GroupGameStatusViewMode viewMode,
            Action onPlayButtonClick, Action<(Category category, long roundId, long userId)> onStarsClick)
        {
            _viewMode = viewMode;
            _onStarsClick = onStarsClick;

            var categoryDetail = _categoryDescriptor.Get(dataModel.category);

            categoryImage.sprite = categoryDetail.icon;
            categoryText.text = categoryDetail.title;

            playButton.Set(dataModel.playState,
                dataModel.gameEntryCoins.ToString(), onPlayButtonClick);

            InitializeListView(dataModel.category);

            // With no subrounds, any rows from earlier calls are left as they were.
            if (dataModel.rounds.Length == 0)
            {
                return;
            }

            AddItems(users, dataModel.rounds);
        }

        private void AddItems(IList<UserModel> users, GroupGameRoundServiceModel[] subrounds)
        {
            // Builds one side's display parameters; a missing round yields null for that side.
            GroupGameUserInfoViewParams CreateParams(UserRoundModel userRound, int maxGroupStar)
            {
                if (userRound == null)
                {
                    return null;
                }

                // Single throws unless exactly one user in the list has the round's userId.
                var user = users.Single(u => u.id == userRound.userId);

                // In CurrentGame mode, values are filled in for the current user's round and for
                // any finished round of another user. In History mode, only finished rounds get
                // values.
                var hideStars = _viewMode == GroupGameStatusViewMode.CurrentGame
                    ? userRound.userId == _accountService.userId ||
                      userRound.userId != _accountService.userId && userRound.finished
                    : userRound.finished;

                var starCount = 0;

                if (hideStars)
                {
                    starCount = userRound.answeredCount;
                    
                    // Only an unfinished round can take this extra star. That happens only in
                    // CurrentGame mode and only for the current user's round, since every other
                    // filled-in round is finished.
                    if (!userRound.finished && _groupGameService.isLatestQuestionSeenButNotSubmitted)
                    {
                        starCount++;
                    }
                }

                // Example: with an earlier maximum of 3 and a starCount of 5, halfStars is 3 and
                // fullStars is 2. With starCount 2, halfStars is 2 and fullStars is 0.
                return new GroupGameUserInfoViewParams
                {
                    avatarPartIds = user.avatarPartIds,
                    displayName = user.displayName,
                    halfStars = hideStars ? Mathf.Min(userRound.starCount, maxGroupStar) : 0,
                    fullStars = hideStars ? Mathf.Max(userRound.starCount - maxGroupStar, 0) : 0,
                    starCount = starCount,
                    userId = user.id
                };
            }

            // Both maxima start at zero, so every star in the first subround becomes a full star.
            var teammateMaxStar = 0;
            var competitorMaxStar = 0;

            foreach (var subround in subrounds)
            {
                var i = _listView.items.FindIndex(s => s.id == subround.id);

                if (i == -1)
                {
                    _listView.AddItem(new GroupGameStatusSubroundModel(subround.id,
                        CreateParams(subround.teammateRound, teammateMaxStar),
                        CreateParams(subround.competitorRound, competitorMaxStar)));
                }
                else
                {
                    _listView.items[i].teammateParams = CreateParams(subround.teammateRound, teammateMaxStar);
                    _listView.items[i].competitorParams = CreateParams(subround.competitorRound, competitorMaxStar);
                    _listView.InvalidateItemViewAt(i);
                }

                // Maxima are raised only after the row is built, so each row compares against
                // earlier subrounds only. Unfinished rounds never raise them.
                if (subround.teammateRound != null && subround.teammateRound.finished)
                {
                    teammateMaxStar = Mathf.Max(subround.teammateRound.starCount, teammateMaxStar);
                }

                if (subround.competitorRound != null && subround.competitorRound.finished)
                {
                    competitorMaxStar = Mathf.Max(subround.competitorRound.starCount, competitorMaxStar);
                }
            }
        }

        /// <summary>
        /// Runs its body only once. The category captured for star clicks is therefore the one
        /// passed on the first Set.
        /// </summary>
        private void InitializeListView(Category category)
        {
            if (_listView != null)
            {
                return;
            }
            
            _listView = new ListView<GroupGameStatusSubroundModel, GroupGameStatusSubroundView>(
                (item, view) =>
                {
                    // Reuses a view the list passes in; otherwise it instantiates the prefab under
                    // listViewContainer.
                    view = view ?? _diContainer.InstantiatePrefab(itemViewPrefab, listViewContainer)
                        .GetComponent<GroupGameStatusSubroundView>();
                    // Star clicks are forwarded with this row's category and the clicked round and
                    // user ids.
                    view.Set(item, tuple => { _onStarsClick((category, tuple.roundId, tuple.userId)); });
                    return view;
                },
                (item, view) =>
                {
                    Destroy(view.gameObject);
                },
                item => { }
            );
        }
    }
}
