/*
 * Defines the click events shared by every achievement cell and the scroll list that builds those
 * cells from a prefab at a fixed size. The owning window subscribes through AddClaimClick and
 * AddGotoClick, supplies items with UpdateData, and calls RemoveClickListeners when tearing down.
 */
using System.Collections.Generic;
using FancyScrollView;
using UnityEngine;
using UnityEngine.Events;

public class AchievementContext : FancyScrollRectContext
{
    /// <summary>
    /// Created at field initialisation, so listeners can be added before any cell exists.
    /// </summary>
    public UnityEvent<AchievementItem> OnClaimClick = new UnityEvent<AchievementItem>();
    public UnityEvent<AchievementItem> OnGotoClick = new UnityEvent<AchievementItem>();
}

public class AchievementScroller : FancyScrollRect<AchievementItemData, AchievementContext>
{
    [SerializeField]
    private float cellSize;

    [SerializeField]
    private GameObject cellPrefab;

    protected override float CellSize => cellSize;

    protected override GameObject CellPrefab => cellPrefab;

    public void AddClaimClick(UnityAction<AchievementItem> callback)
    {
        Context.OnClaimClick.AddListener(callback);
    }

    public void AddGotoClick(UnityAction<AchievementItem> callback)
    {
        Context.OnGotoClick.AddListener(callback);
    }

    public void RemoveClickListeners()
    {
        // Clears every listener on both events, not only those added through this class.
        Context.OnClaimClick.RemoveAllListeners();
        Context.OnGotoClick.RemoveAllListeners();
    }

    public void UpdateData(IList<AchievementItemData> items)
    {
        UpdateContents(items);
    }

    public void RefreshCells()
    {
        // Redraws the cells with the current item list, for example after a model was changed in
        // place.
        Refresh();
    }
}
