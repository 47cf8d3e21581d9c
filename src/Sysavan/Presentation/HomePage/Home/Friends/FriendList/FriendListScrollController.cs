/*
 * Feeds the friend list into an EnhancedScroller as its delegate. SetData stores the list and
 * reloads from the top, after which the scroller asks this controller for the cell count, the size
 * and the views. Cells report clicks by passing themselves, and the controller maps each one back
 * to a friend model through the cell's dataIndex before raising its own onClick or onRemoveClick.
 * The list is held by reference, so changes made to it appear only after another SetData.
 */
using Sysavan.Services.Models.Startup.GameData;
using EnhancedUI.EnhancedScroller;
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Sysavan.Presentation.HomePage.Home.Friends.FriendList
{
    public class FriendListScrollController : MonoBehaviour, IEnhancedScrollerDelegate
    {
        #region FIELDS
        public FriendItemView cellViewPrefab;
        public Action<FriendServiceModel> onClick;
        public Action<FriendServiceModel> onRemoveClick;
        public EnhancedScroller scroller;
        /// <summary>
        /// Cached row height; zero means it has not yet been read from the prefab's LayoutElement.
        /// </summary>
        private float _cellViewSize;
        private DiContainer _diContainer;
        #endregion

        #region PROPERTIES
        public List<FriendServiceModel> data
        {
            get;
            private set;
        }
        #endregion

        #region FUNCTIONS
        [Inject]
        public void InjectServices(DiContainer diContainer)
        {
            _diContainer = diContainer;
        }

        public void SetData(List<FriendServiceModel> data)
        {
            this.data = data;
            scroller.ReloadData(0);
        }

        private void CellViewRemoved(FriendItemView view)
        {
            // dataIndex indexes the list passed to the last SetData, so a removal callback names
            // the friend shown in that row.
            onRemoveClick?.Invoke(data[view.dataIndex]);
        }

        private void CellViewSelected(FriendItemView view)
        {
            onClick?.Invoke(data[view.dataIndex]);
        }
        #endregion
        #region MONO FUNCTIONS
        private void Start()
        {
            // Registers this controller as the source of cell count, size and views.
            scroller.Delegate = this;
        }
        #endregion

        #region INTERFACE IMPLEMENTATION
        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            var view = scroller.GetCellView(cellViewPrefab) as FriendItemView;
            view.Inject(_diContainer);
            // Names the reused cell after the friend id, for example "Id 42", so a recycled cell
            // is renamed for its new row.
            view.name = $"Id {data[dataIndex].id}";
            view.onClick = CellViewSelected;
            view.onRemoveClick = CellViewRemoved;
            view.Set(data[dataIndex]);
            return view;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // Every row uses the same height, read once from the prefab; if minHeight is 0, it is
            // read again on each call.
            if (_cellViewSize == 0)
            {
                _cellViewSize = cellViewPrefab.GetComponent<UnityEngine.UI.LayoutElement>().minHeight;
            }
            return _cellViewSize;
        }

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            if (data != null)
                return data.Count;
            return 0;
        }
        #endregion
    }
}
