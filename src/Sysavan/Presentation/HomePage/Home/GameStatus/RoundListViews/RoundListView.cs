/*
 * Builds the list of game rounds, each row pairing a left and a right turn-state view with an
 * optional category. Callers describe a round with TurnState objects, which create their
 * RectTransform views at once. RoundItem keeps those views, and the ListView callback set up in
 * Initialize moves them into a RoundItemView's placeholders. Initialize must run before any add,
 * update or remove, since they all use the ListView it creates, and InjectServices must run before
 * the first row is built.
 */
using Sysavan.Core.Views;
using Sysavan.Domain.Enums;
using Sysavan.Presentation.HomePage.Home.GameStatus.RoundListViews.TurnStates;
using System;
using UnityEngine;
using Zenject;

namespace Sysavan.Presentation.HomePage.Home.GameStatus.RoundListViews
{
    public class RoundListView : MonoBehaviour
    {
        //Data classes
        class RoundItem
        {
            public Category? category;
            public RectTransform leftTurnStateView;
            public RectTransform rightTurnStateView;
        }

        ////////////////////////////////////////////////////
        //public types
        public Action<RoundItemView> onAnswerResultIndicatorClick;
        public Action onItemAdded;
        
        [Serializable]
        public struct Prefabs
        {
            public RectTransform answerResultTurnStateView;
            public AnswerResultIndicator answerResultIndicator;
            public RectTransform coverTurnStateView;
            public RoundItemView roundItemView;
            public RectTransform userTurnStateView;
        }

        ////////////////////////////////////////////////////
        //fields/properties
        public Prefabs prefabs;

        ListView<RoundItem, RoundItemView> _roundListView;
        DiContainer _diContainer;

        ////////////////////////////////////////////////////
        //interface
        public void AddInactiveItem()
        {
            _roundListView.AddItem(new RoundItem());
        }

        public void AddItem(TurnState leftTurnState, TurnState rightTurnState, Category? category)
        {
            var item = new RoundItem
            {
                category = category,
                leftTurnStateView = leftTurnState.CreateView(this),
                rightTurnStateView = rightTurnState.CreateView(this)
            };
            _roundListView.AddItem(item);
            onItemAdded?.Invoke();
        }

        public AnswerResultIndicator[] GetAnswerResultIndicatorsForCurrentPlayer()
        {
            // Returns the indicators under the left placeholder of the first row's view; any
            // exception during the lookup yields null instead.
            try
            {
                return _roundListView.GetView(_roundListView.items[0])
                    .leftPlaceholder.GetComponentsInChildren<Sysavan.Presentation.HomePage.Home.GameStatus.RoundListViews.TurnStates.AnswerResultIndicator>();
            }
            catch
            {
                return null;
            }
        }

        public void Initialize()
        {
            // Later calls return here, so the ListView and its callbacks are built only once.
            if (_roundListView != null)
                return;

            _roundListView = new ListView<RoundItem, RoundItemView>(
                (item, view) =>
                {
                    // A null view means a new row, instantiated through the DI container so that
                    // RoundItemView receives its CategoryDescriptor.
                    view = view ?? _diContainer.InstantiatePrefab(prefabs.roundItemView, transform).GetComponent<RoundItemView>();
                    // Old turn-state views are destroyed immediately rather than at frame end, so
                    // they are gone before the item's views are parented in.
                    DestroyChildrenGameObjects(view.leftPlaceholder);
                    DestroyChildrenGameObjects(view.rightPlaceholder);

                    if(IsInactiveItem(item))
                    {
                        view.SetAsInactive();
                    }
                    else
                    {
                        view.Set(item.leftTurnStateView,
                         item.rightTurnStateView,
                         item.category);
                    }

                    return view;
                },
                (item, view) => Destroy(view.gameObject),
                item => { });

            _roundListView.Refresh();
        }

        //DI init
        [Inject]
        public void InjectServices(DiContainer diContainer)
        {
            _diContainer = diContainer;
        }

        public void RemoveAllRounds()
        {
            _roundListView.Clear();
        }

        public void RemoveLastRound()
        {
            // Removes the row at Count - 1: with three rounds, index 2 is removed.
            _roundListView.RemoveItemAt(_roundListView.items.Count - 1);
        }

        public void UpdateItemAt(int roundIndex, TurnState leftTurnState, TurnState rightTurnState, Category? category)
        {
            // Unlike AddItem, null turn states are allowed and give null views, and onItemAdded is
            // not raised; the new item replaces the old one and only that row is rebuilt.
            var item = new RoundItem
            {
                leftTurnStateView = leftTurnState?.CreateView(this),
                rightTurnStateView = rightTurnState?.CreateView(this),
                category = category
            };

            _roundListView.items[roundIndex] = item;
            _roundListView.InvalidateItemViewAt(roundIndex);
        }

        ////////////////////////////////////////////////////
        //implementation
        void DestroyChildrenGameObjects(Transform value)
        {
            foreach (Transform child in value)
            {
                DestroyImmediate(child.gameObject);
            }
        }

        bool IsInactiveItem(RoundItem item)
        {
            // Unity's bool conversion treats missing or destroyed views as absent; an item with
            // neither view and no category counts as inactive, as AddInactiveItem creates.
            return !item.leftTurnStateView && !item.rightTurnStateView && !item.category.HasValue;
        }
    }
}
