/*
 * A FancyScrollRect list of condition lines whose cell size and prefab come from serialized
 * fields; UpdateData replaces the whole list, and ConditionContext adds nothing to the base
 * context.
 */
using System.Collections.Generic;
using FancyScrollView;
using UnityEngine;
using UnityEngine.Events;

public class ConditionContext: FancyScrollRectContext
{
    
}

public class ConditionScroller: FancyScrollRect<ConditionItemData, ConditionContext>
{
    [SerializeField] private float cellSize;
    [SerializeField] private GameObject cellPrefab;
    protected override float CellSize => cellSize;
    protected override GameObject CellPrefab => cellPrefab;

    public void UpdateData(List<ConditionItemData> _items) {
        UpdateContents(_items);
    }
}
