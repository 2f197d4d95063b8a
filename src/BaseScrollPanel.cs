/*
 * Abstract list panel built on BasePanel that reloads its data each time it is turned on and shows
 * it in an EnhancedScroller, with cellPerRow items per row. AddListener makes it the scroller's
 * delegate. TurnOn starts an async load that clears ListData, awaits LoadData, reloads the
 * scroller and scrolls back to the start.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using EnhancedUI.EnhancedScroller;
using UnityEngine;

public abstract class ScrollRowNewBasePanel<T, TD> : BasePanel,IEnhancedScrollerDelegate
{
    [SerializeField] protected int     cellPerRow       = 1;
    [SerializeField] protected bool    isVerticalScroll = true;
    [SerializeField] protected EnhancedScroller scroller;
    [SerializeField] protected EnhancedScrollerCellView prefabCellView;
    protected List<T> ListData = new List<T>();
    protected override void AddListener()
    {
        base.AddListener();
        scroller.Delegate = this; 
    }

    public override void TurnOn()
    {
        base.TurnOn();
        InitData();
    }

    protected virtual void InitData()
    {
        ProcessInitData().Forget();
    }
    protected virtual async UniTask ProcessInitData()
    {
        UIPetopiaExtionsion.ShowApiLoadingScreen(this);
        try
        {
            ListData = new List<T>();
            await LoadData();
            scroller.ReloadData();
            scroller.SetScrollPositionImmediately(0);
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
        }
        catch (System.Exception e)
        {
            // The loading screen is hidden on both paths; the error is then logged and rethrown
            // into the task that InitData discarded with Forget.
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            System.Console.WriteLine(e);
            throw;
        }
    }

    /// <summary>
    /// The default load adds nothing, so the scroller shows no rows unless a subclass overrides
    /// this.
    /// </summary>
    protected virtual async UniTask LoadData()
    {
        return;
    }
    public abstract EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex,
        int cellIndex);
    
    private   float      _rowValueWidthHeight;
    public    int        GetNumberOfCells(EnhancedScroller scroller)
    {
        return Mathf.CeilToInt(1f * ListData.Count / cellPerRow);
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // Zero means the prefab has not been measured yet; after the first read, every row returns
        // the same cached size.
        if (_rowValueWidthHeight > 0)
            return _rowValueWidthHeight;
        var cellSize = prefabCellView.transform.GetComponent<RectTransform>().sizeDelta;
        _rowValueWidthHeight = isVerticalScroll ? cellSize.y : cellSize.x;
        return _rowValueWidthHeight;
    }
}
