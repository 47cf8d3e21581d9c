/*
 * Acts as the EnhancedScroller delegate for a group's member list. Reload, RemoveItem and
 * UpdateItem change or redraw the shared data list. The scroller then pulls rows back through
 * GetNumberOfCells, GetCellViewSize and GetCellView. A cell's click is mapped back to its record
 * and raised through onClick.
 */
namespace Sysavan.Presentation.HomePage.Groups.Browse.Search.Profile {

using System;
using System.Collections.Generic;
using Sysavan.Services.Models.Groups;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class GroupProfileScrollController : MonoBehaviour, IEnhancedScrollerDelegate 
{
    public GroupMemberItemView cellViewPrefab;
    public Action<GroupDetailsMemberServiceOutput> onClick;
    public EnhancedScroller scroller;

    private float _cellViewSize;
    private DiContainer _diContainer;

    public List<GroupDetailsMemberServiceOutput> data { get; private set; }

    [Inject]
    public void InjectServices(DiContainer diContainer)
    {
        _diContainer = diContainer;
    }   

    public void Reload(List<GroupDetailsMemberServiceOutput> data)
    {
        this.data = data;
        // Starts a new list at the top.
        scroller.ReloadData(0f);
    }  

    public void RemoveItem(long memberId)
    {
        var groupData = data.Find(g => g.id == memberId);
        data.Remove(groupData);
        // Keeps the current normalized scroll position, so removing a row does not jump the list.
        scroller.ReloadData(scroller.NormalizedScrollPosition);
    } 

    public void UpdateItem(long memberId)
    {
        // Redraws every visible cell from the record it holds. Callers edit the record in place
        // before calling this.
        scroller.RefreshActiveCellViews();
    }

    private void CellViewSelected(GroupMemberItemView view)
    {
        // dataIndex maps the recycled view back to its record in data.
        onClick?.Invoke(data[view.dataIndex]);
    }

    private void Start() 
    {
        scroller.Delegate = this;
    } 

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        var cellView = scroller.GetCellView(cellViewPrefab) as GroupMemberItemView;
        var item = data[dataIndex];
        // Names the cell after its record, for example "Id 42".
        cellView.name = $"Id {item.id}";
        cellView.Inject(_diContainer);
        cellView.onClick = CellViewSelected;
        cellView.Set(item);
        return cellView;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Zero means the height has not been read yet. Every row uses the prefab LayoutElement's
        // minHeight, which is read once and cached.
        if (_cellViewSize == 0)
        {
            _cellViewSize = cellViewPrefab.GetComponent<LayoutElement>().minHeight;
        }

        return _cellViewSize;
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    { 
        // Returns 0 before the first Reload, while data is still null.
        return data != null ? data.Count : 0;
    }
}
}
