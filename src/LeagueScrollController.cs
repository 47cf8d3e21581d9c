/*
 * Serves as the EnhancedScroller delegate for the league list. SetData stores the rows and reloads
 * the scroller, which then asks this class for the count, a fixed 160-unit cell height and a
 * filled LeagueItemView per row. Each cell is injected through the container and bound to its row,
 * and a tap is turned back into the matching LeagueModel through onClick.
 */
using System;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using Zenject;

public class LeagueScrollController : MonoBehaviour, IEnhancedScrollerDelegate
{
    public LeagueItemView cellViewPrefab;

    public Action<LeagueModel> onClick;
    public EnhancedScroller scroller;
    public Action<int> action;
    DiContainer _diContainer;
    bool _loadingNew;

    public List<LeagueModel> data { get; private set; }

    public void SetData(List<LeagueModel> data)
    {
        this.data = data;
        scroller.ReloadData();
    }

    void Start()
    {
        scroller.Delegate = this;
    }

    [Inject]
    public void InjectServices(
        DiContainer diContainer
        )
    {
        _diContainer = diContainer;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        // The returned cell may be a reused one, so injection is guarded inside the cell, and the
        // click handler and contents are overwritten on every call.
        var cellView = scroller.GetCellView(cellViewPrefab) as LeagueItemView;
        cellView.Inject(_diContainer);
        cellView.onClick = CellViewSelected;
        cellView.Set(data[dataIndex].rank, data[dataIndex].userId, data[dataIndex].displayName,
            data[dataIndex].avatarPartIds, data[dataIndex].level, data[dataIndex].score, 0, data[dataIndex].isMyUser, data[dataIndex].leagueScore);
        return cellView;
    }

    void CellViewSelected(LeagueItemView view)
    {
        // dataIndex is the row the scroller last bound to this cell, so the lookup returns the
        // model that filled it from the current data list.
        onClick?.Invoke(data[view.dataIndex]);
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return 160;
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        // Returns 0 until SetData has supplied a list, so the scroller starts empty instead of
        // failing on null.
        return data?.Count ?? 0;
    }
}
