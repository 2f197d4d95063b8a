/*
 * Displays one row of buff slots in the pause window's scroller. A click on any slot is passed on
 * as that slot's buff config through the row's own onSelect. Slot listeners are added in Awake and
 * removed in OnDestroy.
 */
using CombatSystem.Core;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.Events;

public class SkillAcquiredRow : EnhancedScrollerCellView
{
    [SerializeField]
    private SkillAvailableItem[] items;

    private void Awake()
    {
        foreach (var item in items)
        {
            item.onSelect.AddListener(OnItemSelected);
        }
    }

    private void OnDestroy()
    {
        foreach (var item in items)
        {
            item.onSelect.RemoveListener(OnItemSelected);
        }   
    }

    private void OnItemSelected(SkillAvailableItem item)
    {
        onSelect?.Invoke(item?.BuffConfig);
    }

    public void SetData(IDungeonBuffConfig[] buffs)
    {
        for (int i = 0; i < items.Length; i++)
        {
            // Slots beyond the buff count are hidden; with 7 slots and 3 buffs, slots 3 to 6 are
            // deactivated.
            if (i >= buffs.Length)
            {
                items[i].gameObject.SetActive(false);
                continue;
            }

            items[i].SetData(buffs[i]);
            items[i].gameObject.SetActive(true);
        }
    }

    public UnityEvent<IDungeonBuffConfig> onSelect { get; set; } = new();
}
