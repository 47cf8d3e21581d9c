/*
 * Feeds the group ranking list to an EnhancedScroller as its delegate and loads more rows in pages
 * when the list is scrolled to the end. SetData replaces the list. Reaching the bottom raises
 * action with the current row count, and its handler must pass the next page to AddData, which
 * appends the rows and re-enables paging. Row clicks map back to their GroupModel through the
 * cell's data index and are raised through onClick.
 */
using Sysavan.Presentation.GroupViews;
using Sysavan.Presentation.HomePage.Dialogs;
using EnhancedUI.EnhancedScroller;
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Sysavan.Presentation.HomePage.Groups.Ranking
{
    public class GroupRankingListScrollController : MonoBehaviour, IEnhancedScrollerDelegate
    {
        DiContainer _diContainer;
        GroupBadgeDescriptor _groupBadgeDescriptor;
        public GroupRankingItemView cellViewPrefab;

        public System.Action<GroupModel> onClick;
        public EnhancedScroller scroller;
       
        public List<GroupModel> data { get; private set; }
        /// <summary>
        /// Called with data.Count, the offset of the next page, when the scroller reaches the end.
        /// </summary>
        public Action<int> action;

        /// <summary>
        /// True from the moment a page is requested until AddData runs; while it is set, reaching
        /// the end again requests nothing.
        /// </summary>
        bool _loadingNew;

        void ScrollerScrolled(EnhancedScroller scroller, Vector2 val, float scrollPosition)
        {
            // A NormalizedScrollPosition of 1 or more means the end is reached. The method reads
            // data.Count, so SetData must have run before the list is scrolled.
            if (scroller.NormalizedScrollPosition >= 1 && !_loadingNew)
            {
                _loadingNew = true;
                action?.Invoke(data.Count);
            }
        }

        public void SetData(List<GroupModel> data)
        {
            this.data = data;

            scroller.ReloadData();
        }

        public void AddData(List<GroupModel> data)
        {
            var previousCount = this.data.Count;

            foreach (var item in data)
                this.data.Add(item);

            scroller.ReloadData();
            // Jumps to the first new row; for example, with 20 rows and 10 appended it jumps to
            // index 20.
            scroller.JumpToDataIndex(previousCount);
            
            _loadingNew = false;
        }

        void Start()
        {
            // Registered in Start, so the scroller has no delegate or scroll callback before then.
            scroller.Delegate = this;
            scroller.scrollerScrolled = ScrollerScrolled;
        }

        [Inject]
        public void InjectServices(DiContainer diContainer, GroupBadgeDescriptor groupBadgeDescriptor)
        {
            _diContainer = diContainer;
            _groupBadgeDescriptor = groupBadgeDescriptor;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            // The scroller returns a reused or new cell. Inject is guarded inside the cell, and
            // onClick and the data are set again for the row the cell now shows.
            var view = scroller.GetCellView(cellViewPrefab).GetComponent<GroupRankingItemView>();
            view.Inject(_diContainer, _groupBadgeDescriptor);
            view.onClick = CellViewSelected;
            view.Set(data[dataIndex]);

            return view;
        }

        void CellViewSelected(GroupRankingItemView view)
        {
            // view.dataIndex is the row the reused cell currently shows.
            onClick?.Invoke(data[view.dataIndex]);
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // Every row has the same fixed size of 160.
            return 160;
        }

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            // Reports zero rows until SetData supplies a list.
            if (data != null)
                return data.Count;
            else
                return 0;
        }
    }
}
