/*
 * Drives the ranking list scroller with lazy paging. When the user scrolls to the end, action is
 * invoked with the current item count so the caller can fetch the next page, and AddData appends
 * that page. _loadingNew blocks further requests from the time one is sent until AddData runs.
 * SetData must be called before AddData.
 */
using System;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

namespace Sysavan.Presentation.HomePage.Dialogs {
    public class UserRankingListScrollController : MonoBehaviour, IEnhancedScrollerDelegate {
        private DiContainer _diContainer;
        public RankingItemView cellViewPrefab;
        public System.Action<RankModel> onClick;
        /// <summary>
        /// The setter is private: the list is replaced only through SetData and grown by AddData.
        /// </summary>
        public List<RankModel> data { get; private set; }

        public EnhancedScroller scroller;

        public System.Action<int> action;
        private bool _loadingNew;

        public void SetData(List<RankModel> data) {
            this.data = data;
            scroller.ReloadData();
        }

        private void ScrollerScrolled(EnhancedScroller scroller, Vector2 val, float scrollPosition) {
            // A NormalizedScrollPosition of 1 or more means the end of the list has been reached.
            if (scroller.NormalizedScrollPosition >= 1 && !_loadingNew) {
                _loadingNew = true;
                action?.Invoke(data.Count);
            }
        }

        public void AddData(List<RankModel> data) {
            int modelOldCount = this.data.Count;
            foreach (var d in data) {
                this.data.Add(d);
            }

            scroller.ReloadData();
            // Jumps to the first new item, for example index 20 after a first page of 20.
            scroller.JumpToDataIndex(modelOldCount);
            _loadingNew = false;
        }

        private void Start() {
            // Tell the scroller that this script will be its delegate
            scroller.Delegate = this;
            scroller.scrollerScrolled = ScrollerScrolled;
        }

        [Inject]
        public void InjectServices(DiContainer diContainer) {
            _diContainer = diContainer;
        }

        // Because this script doesn't hold on to the actual cell prefabs, Unity will throw
        // up a warning about GameObjects being created and destroyed during
        // serialization. This can be safely ignored.
        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex) {
            // fetch a cell from the scroller
            var cellView = scroller.GetCellView(cellViewPrefab) as RankingItemView;

            // Inject does its work only the first time a recycled cell is seen.
            cellView.Inject(_diContainer);
            cellView.onClick = CellViewSelected;
            cellView.Set(data[dataIndex].Rank, data[dataIndex].UserId, data[dataIndex].DisplayName,
                data[dataIndex].AvatarPartIds, data[dataIndex].Level, data[dataIndex].Score, data[dataIndex].Donate,
                data[dataIndex].IsMyUser);
            return cellView;
        }

        private void CellViewSelected(RankingItemView view) {
            // The view's dataIndex maps the click back to its model.
            onClick?.Invoke(data[view.dataIndex]);
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex) {
            return 160f;
        }

        public int GetNumberOfCells(EnhancedScroller scroller) {
            // Returns 0 before any data is set.
            return data?.Count ?? 0;
        }
    }
}
