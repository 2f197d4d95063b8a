/*
 * A sort dropdown. Each toggle key maps to a comparer-based sort, which is stored in the filter's
 * OnCompare and applied by replaying the current filter tab. The button text names the active key.
 */
using CombatSystem.Content;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class InventorySort : MonoBehaviour
{
    [SerializeField] Button btnSort;
    [SerializeField] GameObject sortItems;
    [SerializeField] List<InventoryToggleSort> sortToggles;
    [SerializeField] InventoryFilter filter;
    [SerializeField] TMP_Text txtBtnSort;
    Dictionary<string, Action<List<InventoryItemData>>> sortFunction;

    private void Awake()
    {
        // Keys must match each toggle's keySort, since an unknown key makes the indexer in
        // OnToggle throw.
        sortFunction = new Dictionary<string, Action<List<InventoryItemData>>>()
        {
            { "Level", OnSortByLevel },
            { "Rarity", OnSortByRarity }
        };
        foreach (var toggle in sortToggles)
        {
            toggle.OnToggle = OnToggle;
        }
        btnSort.onClick.AddListener(OnSortClick);
    }

    private void OnSortClick()
    {
        sortItems.SetActive(!sortItems.activeSelf);
    }
    /// <summary>
    /// Rarity is set as the default sort. Setting isOn below raises onValueChanged, so a toggle
    /// that switches on here can call OnToggle and replace that default.
    /// </summary>
    public void Init()
    {
        sortItems.SetActive(true);
        filter.OnCompare = OnSortByRarity;
        for (int i = 0; i < sortToggles.Count; i++)
        {
            sortToggles[i].toggle.isOn = i == 0;
        }
        sortItems.SetActive(false);
        txtBtnSort.text = $"Sort by Rarity";
    }
    private void OnToggle(string obj)
    {
        // ResetCurFilter below needs a current filter tab, so this can only run after the filter's
        // Init.
        Action<List<InventoryItemData>> act = sortFunction[obj];
        filter.OnCompare = null;
        if (act != null)
        {
            filter.OnCompare = act;
        }
        filter.ResetCurFilter();

        txtBtnSort.text = $"Sort by {obj}";
        sortItems.SetActive(false);
    }
    private void OnSortByLevel(List<InventoryItemData> items)
    {
        InventoryLevelRarityComparer comparer = new InventoryLevelRarityComparer();
        items.Sort(comparer);
    }
    private void OnSortByRarity(List<InventoryItemData> items)
    {
        InventoryRarityLevelComparer comparer = new InventoryRarityLevelComparer();
        items.Sort(comparer);
    }
}
