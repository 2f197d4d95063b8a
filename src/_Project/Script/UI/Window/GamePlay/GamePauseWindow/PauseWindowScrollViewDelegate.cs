/*
 * Feeds two EnhancedScroller lists in the pause window: one shows buffs in rows of several items,
 * the other shows reward items one per cell. Each delegate needs SetData before the scroller asks
 * for cells, because cell counts and cell contents come from the arrays built there. The buff
 * delegate collapses each buff's ancestor chain so only the last buff in a chain is shown. Each
 * row forwards its clicks through the delegate's onSelect event. The reward delegate pairs each
 * reward's item ids with their counts and looks up icons and rarity borders when a cell is built.
 */
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.Databases;
using CombatSystem.GamePlay;
using EnhancedUI.EnhancedScroller;
using LevelEditor.Core;
using UnityEngine;
using UnityEngine.Events;

public class PauseWindowSkillAvailableScrollViewDelegate : IEnhancedScrollerDelegate
{
    /// <summary>
    /// Raised with the buff clicked in any row; rows are wired to it in GetCellView.
    /// </summary>
    public UnityEvent<IDungeonBuffConfig> onSelect { get; set; } = new();

    private GamePauseWindow pauseWindow;
    private SkillAcquiredRow itemRowPrefab;
    private int itemPerRow;
    private float cellViewSize;

    private IDungeonBuffConfig[] collectedBuffs;  

    public PauseWindowSkillAvailableScrollViewDelegate(GamePauseWindow pauseWindow, SkillAcquiredRow itemPrefab, float cellViewSize, int itemPerRow)
    {
        this.pauseWindow = pauseWindow;
        this.itemRowPrefab = itemPrefab;
        this.cellViewSize = cellViewSize;
        this.itemPerRow = itemPerRow;
    }

    /// <summary>
    /// Nulls entries in the caller's array in place, then keeps the non-null rest. For example,
    /// with A (id 1, parent 0), B (id 2, parent 1) and C (id 3, parent 2), B removes A, then C
    /// removes B, leaving only C.
    /// </summary>
    public void SetData(IDungeonBuffConfig[] data)
    {
        // merge parent buff
        for (int i = 0; i < data.Length; i++)
        {
            // The null check is needed because an earlier step may already have removed this entry
            // as some other buff's parent.
            if (data[i] != null && data[i].ParentBuffID != 0)
            {
                RemoveParentBuff(data[i].ParentBuffID, data);
            }
        }

        this.collectedBuffs = data.Where(buff => buff != null).ToArray();
    }

    /// <summary>
    /// Nulls the first entry whose BuffID matches, then recurses on that entry's own parent. It
    /// stops when the parent id is 0 or no entry matches. Each step nulls one entry and skips
    /// nulls, so the recursion ends.
    /// </summary>
    private void RemoveParentBuff(int parentBuffID, IDungeonBuffConfig[] buffs)
    {
        for (int i = 0; i < buffs.Length; i++)
        {
            if (buffs[i] == null)
                continue;

            if (parentBuffID == buffs[i].BuffID)
            {
                parentBuffID = buffs[i].ParentBuffID;
                buffs[i] = null;
                if (parentBuffID == 0)
                {
                    break;
                }

                RemoveParentBuff(parentBuffID, buffs);
                return;
            }
        }
    }

    private void OnSelectBuff(IDungeonBuffConfig buff)
    {
        onSelect?.Invoke(buff);
    }

    /// <summary>
    /// Cell views are recycled, so old listeners are cleared before adding this one. Otherwise a
    /// reused row would raise onSelect once for each time it was bound.
    /// </summary>
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        var itemRow = scroller.GetCellView(this.itemRowPrefab) as SkillAcquiredRow;
        itemRow.onSelect.RemoveAllListeners();
        itemRow.onSelect.AddListener(OnSelectBuff);

        // Row cellIndex gets items from cellIndex*itemPerRow onward; with 4 per row, row 2 gets
        // items 8 to 11.
        itemRow.SetData(PagingBuff(cellIndex * itemPerRow, itemPerRow).ToArray());

        return itemRow;
    }

    /// <summary>
    /// Stops at the end of the array, so the last row can hold fewer than pageSize items.
    /// </summary>
    private List<IDungeonBuffConfig> PagingBuff(int startIndex, int pageSize)
    {
        var result = new List<IDungeonBuffConfig>();
        for (int i = startIndex; result.Count < pageSize && i < collectedBuffs.Length; i++)
        {
            result.Add(collectedBuffs[i]);
        }

        return result;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return this.cellViewSize;
    }

    /// <summary>
    /// Rounds up so a partial last row still counts: 10 buffs at 4 per row give 2 + 1 = 3 rows.
    /// Returns 0 before SetData.
    /// </summary>
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        var count = collectedBuffs?.Length ?? 0;
        var rows = count / (itemPerRow);
        var extra = count % itemPerRow > 0 ? 1 : 0;
        return rows + extra;
    }
}

public class PauseWindowRewardScrollViewDelegate : IEnhancedScrollerDelegate
{
    private GamePauseWindow pauseWindow;
    private RewardItem itemPrefab;
    private float cellViewSize;

    private List<RewardGameItemData> dungeonRewards;

    public PauseWindowRewardScrollViewDelegate(GamePauseWindow pauseWindow, RewardItem itemPrefab, float cellViewSize)
    {
        this.pauseWindow = pauseWindow;
        this.itemPrefab = itemPrefab;
        this.cellViewSize = cellViewSize;
    }

    public void SetData(IDungeonRewardConfig[] data)
    {
        this.dungeonRewards = GetRewardItemData(data);
    }

    /// <summary>
    /// Flattens every reward config into one list: the id at each index of FirstRewards is paired
    /// with the count at the same index of FirstRewardValues.
    /// </summary>
    private List<RewardGameItemData> GetRewardItemData(IDungeonRewardConfig[] rewards)
    {
        var dataRewards = new List<RewardGameItemData>();
        foreach (var dungeonReward in rewards)
        {
            var instanceIds = dungeonReward.FirstRewards.ToList();
            var rewardCount = dungeonReward.FirstRewardValues.ToList();
            for (int index = 0; index < instanceIds.Count; index++)
            {
                var item = ContentManager.Instance.GetGameItem(instanceIds[index]);
                dataRewards.Add(new RewardGameItemData(item, rewardCount[index]));
            }
        }

        return dataRewards;
    }

    /// <summary>
    /// Uses one reward item per cell, indexed by cellIndex. When the rarity service has no data for
    /// the item's rarity, the border path is left empty.
    /// </summary>
    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        var item = scroller.GetCellView(this.itemPrefab) as RewardItem;
        var itemData = dungeonRewards[cellIndex];
        var rarityData = ServiceManager.Instance.GetService<IRarityService>().GetRarityData((int)itemData.item.Rarity);
        var border = rarityData != null ? rarityData.EquipIconPath : string.Empty;
        item.SetData(itemData.item.IconPath, border, itemData.count, false);
        return item;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return this.cellViewSize;
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return dungeonRewards?.Count ?? 0;
    }
}
