/*
 * Each time the properties are set, hides the cell prefab, shows the API loading screen, clears
 * ListData, awaits the subclass's LoadData and reloads the scroller. The reload calls back into
 * the row count and size methods. The loading screen is hidden whether loading succeeded or
 * failed.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using deVoid.UIFramework;
using EnhancedUI.EnhancedScroller;
using UnityEngine;

/// Window counterpart of ScrollRowBasePanel: on open it loads its rows and fills the scroller with them.
/// <typeparam name="T">Render data</typeparam>
/// <typeparam name="TView">Row view</typeparam>
/// <typeparam name="TProps">Window properties</typeparam>
public abstract class ScrollRowBaseWindow<T, TView, TProps> : AWindowController<TProps>, IEnhancedScrollerDelegate
    where TProps : WindowProperties
{
    [SerializeField] protected int cellPerRow = 1;
    [SerializeField] protected bool isVerticalScroll = true;
    [SerializeField] protected EnhancedScroller scroller;
    [SerializeField] protected EnhancedScrollerCellView prefabCellView;
    protected List<T> ListData = new List<T>();
    private float _rowValueWidthHeight;

    protected TProps MyProperties => Properties;

    protected abstract UniTask LoadData();

    public abstract EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);

    protected override void Awake()
    {
        base.Awake();
        scroller.Delegate = this;
    }

    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        prefabCellView.gameObject.SetActive(false);
        // This is not awaited, so the properties call returns before loading ends.
        ProcessInitData().Forget();
    }

    private async UniTask ProcessInitData()
    {
        UIPetopiaExtionsion.ShowApiLoadingScreen(this);
        try
        {
            ListData = new List<T>();
            await LoadData();
            ReloadScroll();
        }
        catch (Exception e)
        {
            // On failure the error is shown and the scroller is not reloaded.
            UIPetopiaExtionsion.ShowException(this, e);
        }

        UIPetopiaExtionsion.HideApiLoadingScreen(this);
    }

    protected virtual void ReloadScroll()
    {
        scroller.ReloadData();
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        // The row count is the item count over cellPerRow, rounded up; for example, 7 items at 3
        // per row give 3 rows. The float makes the division fractional.
        return Mathf.CeilToInt(1f * ListData.Count / cellPerRow);
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Every row uses the prefab's height for vertical scrolling or its width otherwise,
        // measured once and cached; a measured size of zero is measured again on the next call.
        if (_rowValueWidthHeight > 0)
            return _rowValueWidthHeight;
        var rect = prefabCellView.transform.GetComponent<RectTransform>();
        var cellSize = rect != null ? rect.sizeDelta : Vector2.zero;
        _rowValueWidthHeight = isVerticalScroll ? cellSize.y : cellSize.x;
        return _rowValueWidthHeight;
    }
}
