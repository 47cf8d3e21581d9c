/*
 * Base for lists of games built from the game helper service: subclasses choose which games to
 * show through Query and fill each item view through OnViewBinding. Initialize creates the
 * ListView once and calls Refresh, which hides the whole object when there is no account data or
 * no matching games, and otherwise rebuilds all items. Binding instantiates an item view through
 * the container when none is given, and substitutes a placeholder competitor when a game has none;
 * unbinding destroys the view. While the object is enabled, OnUpdateTime runs every 60 seconds.
 */
using Sysavan.Core.Views;
using Sysavan.Domain.Games;
using Sysavan.Presentation.Audios;
using Sysavan.Services;
using System;
using UnityEngine;
using StringUtils = Sysavan.Core.StringUtils;
using Zenject;
using DG.Tweening;
using Sysavan.Presentation.Avatars;

namespace Sysavan.Presentation.HomePage.Home.GameMenu.GameListViews
{
    public abstract class GameListView : MonoBehaviour
    {
        #region FIELDS
        public RectTransform content;
        public GameItemView gameItemViewPrefab;
        public RectTransform header;
        public ListView<Game, GameItemView> listView;
        public Action<Game> onViewItemClicked;
        protected IGameHelperService gameHelperService;
        private IAccountService _accountService;
        private DiContainer _diContainer;
        private UnspecifiedCompetitor _unspecifiedCompetitor;
        #endregion

        #region PROPERTIES
        protected long userId => _accountService.userId;
        #endregion

        #region FUNCTIONS
        public void Initialize()
        {
            // Refresh needs listView, so Initialize must run first; later calls return here.
            if (listView != null) return;

            listView = new ListView<Game, GameItemView>(ViewBinding, ViewUnbinding, ViewClicked);
            Refresh();
        }

        [Inject]
        public void InjectServices(IAccountService accountService, IGameHelperService gameHelperService, UnspecifiedCompetitor unspecifiedCompetitor, DiContainer diContainer)
        {
            this.gameHelperService = gameHelperService;
            _accountService = accountService;
            _unspecifiedCompetitor = unspecifiedCompetitor;
            _diContainer = diContainer;
        }

        public void Refresh()
        {
            if (_accountService.data == null)
            {
                // Hiding the object also fires OnDisable, which stops the periodic time update.
                gameObject.SetActive(false);

                listView.Clear();
                return;
            }

            var games = Query(gameHelperService.games);
            gameObject.SetActive(games.Length != 0);

            listView.Clear();

            foreach (var g in games)
                listView.AddItem(g);
        }

        private GameItemView ViewBinding(Game item, GameItemView view)
        {
            if (_accountService.data == null)
                return null;

            // A null view is replaced by a new prefab instance under content, created through the
            // container so it is injected; a passed view is reused.
            view = view ?? _diContainer.InstantiatePrefab(gameItemViewPrefab, content).GetComponent<GameItemView>();
            var currentUser = item.GetCurrentUser(userId);

            var competitor = item.GetCompetitor(userId);
            if (competitor == null)
            {
                // A game with no competitor gets a GameUser built from the injected placeholder's
                // avatar, name and id, with zero points.
                competitor = new GameUser { avatarPartIds = _unspecifiedCompetitor.avatarPartIds, displayName = _unspecifiedCompetitor.displayName, id = _unspecifiedCompetitor.id };
                competitor.points = 0;
            }

            OnViewBinding(item, view, currentUser, competitor);

            return view;
        }

        private void ViewClicked(Game item)
        {
            onViewItemClicked?.Invoke(item);
        }

        private void ViewUnbinding(Game item, GameItemView view)
        {
            Destroy(view.gameObject);
        }
        #endregion
        #region PROTECTED ABSTRACT FUNCTIONS
        protected abstract void OnUpdateTime();
        protected abstract void OnViewBinding(Game item, GameItemView view, GameUser currentUser, GameUser competitorUser);
        protected abstract Game[] Query(Game[] unfilteredGames);
        #endregion

        #region MONO FUNCTIONS
        private void OnDisable()
        {
            CancelInvoke(nameof(OnUpdateTime));
        }

        private void OnEnable()
        {
            // The first call comes after 60 seconds and then repeats every 60 seconds until
            // OnDisable cancels it.
            InvokeRepeating(nameof(OnUpdateTime), 60, 60);
        }
        #endregion

    }
}
