/*
 * Wraps a FancyScrollRect of floor items. Cell size and prefab come from serialized fields. The
 * padding, spacing and reuse-margin setters write the base-class fields and then call Relayout, so
 * a change shows at once. The selected index lives in the shared AdventureLayout1Context. ScrollTo
 * and JumpTo set it first, refreshing only when it changes, and then move the view to a 0 to 1
 * position mapped from the named alignment.
 */
using System;
using System.Collections.Generic;
using FancyScrollView;
using FancyScrollView.Example01;
using UnityEngine;

public class AdventureDetailScrollView : FancyScrollRect<AdventureDetailFloorItem1.Data, AdventureLayout1Context>
{
    [SerializeField] private float cellSize;

    [SerializeField] private GameObject cellPrefab;

    protected override float CellSize     => cellSize;
    protected override GameObject CellPrefab => cellPrefab;

    /// <summary>
    /// Exposes the base class's Scroller for callers outside the class hierarchy.
    /// </summary>
    public Scroller scroller => Scroller;
    public int      DataCount         => ItemsSource.Count;

    public float PaddingTop
    {
        get => paddingHead;

        set
        {
            paddingHead = value;
            Relayout();
        }
    }

    public float PaddingBottom
    {
        get => paddingTail;

        set
        {
            paddingTail = value;
            Relayout();
        }
    }

    public float Spacing
    {
        get => spacing;

        set
        {
            spacing = value;
            Relayout();
        }
    }

    public float ReuseCellMarginCount
    {
        get => reuseCellMarginCount;

        set
        {
            reuseCellMarginCount = value;
            Relayout();
        }
    }

    public void OnCellClicked(Action<int> callback)
    {
        // Assigns rather than adds, so a second call replaces the earlier callback.
        Context.OnCellClicked = callback;
    }

    public void UpdateData(IList<AdventureDetailFloorItem1.Data> items)
    {
        UpdateContents(items);
    }

    /// <summary>
    /// <paramref name="index"/> 番目のセルの位置までスクロールします。
    /// </summary>
    /// <param name="index">スクロール先のセルのインデックス。</param>
    /// <param name="duration">スクロールにかかる時間 (秒)。</param>
    /// <param name="alignment">セルを表示する位置。</param>
    /// <param name="easing">スクロール移動の補間に使われるイージング関数。</param>
    public void ScrollTo(int index, float duration, EasingCore.Ease easing, Alignment alignment = Alignment.Middle)
    {
        // The selection is set and refreshed before the move starts, so cells already know the new
        // selected index while scrolling.
        UpdateSelection(index);

        ScrollTo(index, duration, easing, GetAlignment(alignment));
    }

    public void JumpTo(int index, Alignment alignment = Alignment.Middle)
    {
        UpdateSelection(index);

        JumpTo(index, GetAlignment(alignment));
    }

    /// <summary>
    /// Maps Upper to 0, Middle to 0.5 and Lower to 1.
    /// </summary>
    private float GetAlignment(Alignment alignment)
    {
        switch (alignment)
        {
            case Alignment.Upper:
                return 0f;
            case Alignment.Middle:
                return 0.5f;
            case Alignment.Lower:
                return 1f;
        }

        // Any value outside the three cases recurses once with Middle, which gives 0.5.
        return GetAlignment(Alignment.Middle);
    }

    private void UpdateSelection(int index)
    {
        // Skips Refresh when the index is unchanged, so visible cells are not redrawn for nothing.
        if (Context.SelectedIndex == index)
        {
            return;
        }

        Context.SelectedIndex = index;

        Refresh();
    }
}
