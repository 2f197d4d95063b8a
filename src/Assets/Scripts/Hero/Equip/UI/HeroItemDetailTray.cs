/*
 * Shows details for one piece of equipment: name, level and rarity text built from inspector
 * format strings, a scroller sized to the item's bonus stats, and an Equip button that is hidden
 * when the item is already equipped. SetData stores the item and rebuilds the stat list from
 * content config. Clicking Equip raises onEquipItem with the item last passed to SetData.
 */
using CombatSystem.Core;
using EnhancedUI.EnhancedScroller;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class HeroItemDetailTray : MonoBehaviour, IEnhancedScrollerDelegate
{

    [SerializeField] private TMP_Text textItemName;
    [SerializeField] private TMP_Text textItemLevel;
    [SerializeField] private TMP_Text textItemRarity;
    [SerializeField] private EnhancedScroller itemStatScroller;
    [SerializeField] private ItemUIStatRow rowStatCellPrefab;
    [SerializeField] private Button buttonEquip;
    [SerializeField] private float cellSize;

    [SerializeField] private string levelTextFormat;
    [SerializeField] private string rarityTextFormat;

    private IEquipmentData equipmentData;

    /// <summary>
    /// One entry per bonus stat, holding its config and the value the item adds.
    /// </summary>
    private List<(IStatAddedConfig statConfig, float bonusValue)> itemStatModifiers = new List<(IStatAddedConfig, float)>();

    /// <summary>
    /// Raised with the shown item when the "Equip" button is clicked
    /// </summary>
    public UnityEvent<IEquipmentData> onEquipItem;

    private void Awake()
    {
        itemStatScroller.Delegate = this;
        buttonEquip.onClick.AddListener(OnEquipClicked);
    }

    private void OnDestroy()
    {
        itemStatScroller.Delegate = null;
        buttonEquip.onClick.RemoveListener(OnEquipClicked);
    }

    /// <summary>
    /// Blanks the texts, empties the stat list and hides Equip; the scroller is not reloaded here.
    /// </summary>
    public void ClearData()
    {
        textItemLevel.text = "";
        textItemName.text = "";
        textItemRarity.text = "";
        itemStatModifiers.Clear();
        buttonEquip.gameObject.SetActive(false);
    }

    public void SetData(IEquipmentData equipmentData, bool isEquipped)
    {
        this.equipmentData = equipmentData;

        textItemName.text = equipmentData.Name;

        int dataLevel = 10;
        int maxLevel = 20;
        textItemLevel.text = string.Format(levelTextFormat, dataLevel, maxLevel);

        // rarityTextFormat receives the rarity's ToString text as {0}.
        textItemRarity.text = string.Format(rarityTextFormat, equipmentData.Rarity.ToString());

        buttonEquip.gameObject.SetActive(!isEquipped);

        itemStatModifiers = GetStatModifiers(equipmentData);

        itemStatScroller.ReloadData();
    }

    /// <summary>
    /// Pairs BonusStatIDs[i] with BonusStatValues[i], so BonusStatValues must be at least as long
    /// as BonusStatIDs. For example, IDs [a, b] with values [5, 10] give (config a, 5) and (config
    /// b, 10).
    /// </summary>
    private List<(IStatAddedConfig statConfig, float bonusValue)> GetStatModifiers(IEquipmentData equipmentData)
    {
        List<(IStatAddedConfig, float)> itemStats = new List<(IStatAddedConfig, float)>();

        for (int i = 0; i < equipmentData.BonusStatIDs.Length; i++)
        {
            IStatAddedConfig statAddedConfig = CombatSystem.Content.ContentManager.Instance.GetStatAddedConfig(equipmentData.BonusStatIDs[i]);
            itemStats.Add((statAddedConfig, equipmentData.BonusStatValues[i]));
        }

        return itemStats;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        return null;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return cellSize;
    }

    /// <summary>
    /// One scroller cell per bonus stat.
    /// </summary>
    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return itemStatModifiers.Count;
    }

    private void OnEquipClicked()
    {
        onEquipItem?.Invoke(equipmentData);
    }
}
