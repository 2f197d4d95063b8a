/*
 * A FancyScrollRect list of reward entries. UpdateItem replaces the data, scrolls back to the
 * start and forces an immediate layout rebuild of the cell container.
 */
using System.Collections.Generic;
using CombatSystem.Content;
using FancyScrollView;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RewardAdventureContext: FancyScrollRectContext
{
    
}

public class RewardScroller: FancyScrollRect<RewardAdventureItemData, RewardAdventureContext>
{
    [SerializeField] private float cellSize;
    [SerializeField] private GameObject cellPrefab;
    protected override float CellSize => cellSize;
    protected override GameObject CellPrefab => cellPrefab;
    
    public void UpdateItem(List<RewardAdventureItemData> datas)
    {
        UpdateContents(datas);
        UpdatePosition(0);
        // The rebuild runs only when the cell container is a RectTransform.
        if (cellContainer as RectTransform)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(cellContainer as RectTransform);
        }
    }
}
