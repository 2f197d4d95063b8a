/*
 * Abstract list panel that fills ListData asynchronously and shows it in an EnhancedScroller, with
 * cellPerRow items in each scroller row. Opening hides the cell prefab, shows the panel and starts
 * a load: a loading screen covers the subclass's LoadData, then the scroller reloads. Awake makes
 * the panel the scroller's delegate, so row counts and sizes come from this class.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using Object = UnityEngine.Object;

/// <typeparam name="T">Render data</typeparam>
/// <typeparam name="TD">Parsed data</typeparam>
public abstract class ScrollRowBasePanel<T, TD> : APanel,IEnhancedScrollerDelegate
{
    [SerializeField] protected int     cellPerRow       = 1;
    [SerializeField] protected bool    isVerticalScroll = true;
    [SerializeField] protected EnhancedScroller scroller;
    [SerializeField] protected EnhancedScrollerCellView prefabCellView;
    protected List<T> ListData = new List<T>();
    protected abstract UniTask LoadData();
    public override void Open()
    {
        prefabCellView.gameObject.SetActive(false);
        base.Open();
        InitData();
    }

    public override void OpenWithParam(params object[] instantiateData)
    {
        base.OpenWithParam(instantiateData);
        prefabCellView.gameObject.SetActive(false);
        InitData();
    }

    protected virtual void InitData()
    {
        ProcessInitData().Forget();
    }

    private async UniTask ProcessInitData()
    {
        UIPetopiaExtionsion.ShowApiLoadingScreen(this);
        try
        {
            // The list is replaced before LoadData, so each open starts empty instead of appending
            // to the previous load.
            ListData = new List<T>();
            await LoadData();
            ReloadScroll();
        }
        catch (Exception e)
        {
            // The exception is shown and not rethrown, so the loading screen below is still
            // hidden.
            UIPetopiaExtionsion.ShowException(this,e);
        }

        UIPetopiaExtionsion.HideApiLoadingScreen(this);
    }


    protected virtual void ReloadScroll()
    {
        scroller.ReloadData();
    }

    public abstract EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex,
        int cellIndex);
    
    public  int        GetNumberOfCells(EnhancedScroller scroller)
    {
        // This counts rows, not items: 7 items at 3 per row give 3 rows.
        return Mathf.CeilToInt(1f * ListData.Count / cellPerRow);
    }
    
    protected virtual void Awake()
    {
        scroller.Delegate = this;
    }
    private   float      _rowValueWidthHeight;
    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // The size is read from the prefab once and cached, so every row is the same size; a zero
        // size is re-read on each call.
        if (_rowValueWidthHeight > 0)
            return _rowValueWidthHeight;
        var cellSize = prefabCellView.transform.GetComponent<RectTransform>().sizeDelta;
        _rowValueWidthHeight = isVerticalScroll ? cellSize.y : cellSize.x;
        return _rowValueWidthHeight;
    }
}
