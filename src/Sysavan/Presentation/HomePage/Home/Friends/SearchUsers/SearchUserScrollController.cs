/*
 * Drives an EnhancedScroller with user search results as its delegate, over an array and with only
 * a select callback. Reload stores the results and restarts the scroller from the top, and clicked
 * cells are mapped back to a result through their dataIndex.
 */
using Sysavan.Services.Models.Users;
using EnhancedUI.EnhancedScroller;
using System;
using UnityEngine;
using Zenject;

namespace Sysavan.Presentation.HomePage.Home.Friends.SearchUsers
{
    public class SearchUserScrollController : MonoBehaviour, IEnhancedScrollerDelegate
    {
        #region FIELDS
        public UserItemView cellViewPrefab;
        public Action<UsersSearchServiceOutput> onClick;
        public EnhancedScroller scroller;
        private float _cellViewSize;
        private DiContainer _diContainer;
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Null means no results, which GetNumberOfCells turns into zero cells; the search page
        /// reloads with null on activation to clear the list.
        /// </summary>
        public UsersSearchServiceOutput[] data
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

        public void Reload(UsersSearchServiceOutput[] data)
        {
            this.data = data;
            scroller.ReloadData(0);
        }

        private void CellViewSelected(UserItemView view)
        {
            onClick?.Invoke(data[view.dataIndex]);
        }
        #endregion
        #region MONO FUNCTIONS
        private void Start()
        {
            scroller.Delegate = this;
        }
        #endregion

        #region INTERFACE IMPLEMENTATION
        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            var view = scroller.GetCellView(cellViewPrefab) as UserItemView;
            view.Inject(_diContainer);
            // Names the reused cell after the user id, for example "Id 42", so a recycled cell is
            // renamed for its new row.
            view.name = $"Id {data[dataIndex].id}";
            view.onClick = CellViewSelected;
            // Passes false for the current-user flag, so every search row gets a click listener.
            view.Set(data[dataIndex], false);
            return view;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // Row height is read once from the prefab's LayoutElement minHeight and reused for all
            // rows.
            if (_cellViewSize == 0)
            {
                _cellViewSize = cellViewPrefab.GetComponent<UnityEngine.UI.LayoutElement>().minHeight;
            }
            return _cellViewSize;
        }

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            if (data != null)
                return data.Length;
            return 0;
        }
        #endregion
    }
}
