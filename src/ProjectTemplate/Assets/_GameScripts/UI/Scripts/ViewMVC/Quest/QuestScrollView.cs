/*
 * Scroll view over quest data. It supplies the cell size and prefab to the base scroller and lets
 * callers subscribe to cell clicks through the shared context. New data and redraw requests are
 * passed on to the base class.
 */
using System.Collections.Generic;
using FancyScrollView;
using UnityEngine;
using UnityEngine.Events;

public class QuestScrollView : FancyScrollRect<IQuestItemData, QuestContext>
{
    [SerializeField] private float cellSize;
    [SerializeField] private GameObject cellPrefab;
    protected override float CellSize => cellSize;
    protected override GameObject CellPrefab => cellPrefab;

    public void AddRegisterOnCellClicked(UnityAction<int> callback)
    {
        Context.OnCellClicked.AddListener(callback);
    }

    public void RemoveRegisterOnCellClicked(UnityAction<int> callback)
    {
        Context.OnCellClicked.RemoveListener(callback);
    }

    public void UpdateData(IList<IQuestItemData> items)
    {
        // Replaces the whole data list; RefreshCells redraws using the current data.
        UpdateContents(items);
    }

    public void RefreshCells()
    {
        Refresh();   
    } 
}
