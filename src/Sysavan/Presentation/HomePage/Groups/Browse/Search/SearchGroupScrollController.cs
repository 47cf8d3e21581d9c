/*
 * Feeds group search results to an EnhancedScroller, acting as its delegate once Start runs.
 * Reload and RemoveItem change the data and ask the scroller to rebuild, and the scroller then
 * calls back for the cell count, cell size and each visible cell. A cell click is mapped back to
 * the group at the cell's data index and passed to onClick.
 */
using Sysavan.Services;
using Sysavan.Services.Models.Groups;
using EnhancedUI.EnhancedScroller;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Groups.Browse.Search
{
    public class SearchGroupScrollController : MonoBehaviour, IEnhancedScrollerDelegate
    {
        public GroupItemView cellViewPrefab;
        public List<GroupServiceOutput> data { get; private set; }
        public Action<GroupServiceOutput> onClick;
        public EnhancedScroller scroller;

        private float _cellViewSize;
        private DiContainer _diContainer;
        private IGroupService _groupService;

        [Inject]
        public void InjectServices(DiContainer diContainer, IGroupService groupService)
        {
            _diContainer = diContainer;
            _groupService = groupService;
        }

        public void Reload(GroupServiceOutput[] data)
        {
            // The array is copied into a list so RemoveItem can change it; a null array leaves
            // data null, which GetNumberOfCells treats as zero cells.
            this.data = data == null ? null : new List<GroupServiceOutput>(data);
            scroller.ReloadData();
        }

        public void RemoveItem(long groupId)
        {
            var groupItem = data.Find(g => g.id == groupId);
            data.Remove(groupItem);
            // Reloading at the current normalized position keeps the scroll offset rather than
            // resetting it.
            scroller.ReloadData(scroller.NormalizedScrollPosition);
        }

        private void CellViewSelected(GroupItemView view)
        {
            onClick?.Invoke(data[view.dataIndex]);
        }

        private void Start()
        {
            scroller.Delegate = this;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            var cellView = scroller.GetCellView(cellViewPrefab) as GroupItemView;
            var group = data[dataIndex];

            cellView.name = $"Id {group.id}";
            cellView.Inject(_diContainer);
            cellView.onClick = CellViewSelected;
            // A cell is marked current when its id equals the group service's current group id;
            // with no current group the comparison is false.
            cellView.Set(group, _groupService.currentGroup?.id == group.id);

            return cellView;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // The height is read from the prefab's LayoutElement and cached for every cell; a
            // minHeight of zero is read again on each call.
            if (_cellViewSize == 0)
            {
                _cellViewSize = cellViewPrefab.GetComponent<LayoutElement>().minHeight;
            }

            return _cellViewSize;
        }

        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return data?.Count ?? 0;
        }
    }
}
