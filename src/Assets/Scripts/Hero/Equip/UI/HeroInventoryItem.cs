/*
 * Represents one row of the inventory scroller, which holds several equipment cells, together with
 * the per-item data class that pushes changes to listeners. SetData shows the cells whose index
 * falls inside the list and hides the rest.
 */
using EnhancedUI.EnhancedScroller;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using UnityEngine.UI;
using DG.Tweening;
using CombatSystem.Core;
using TMPro;

public class HeroInventoryItem : EnhancedScrollerCellView
{
    public class HeroInventoryItemData
    {
        public delegate void ChangedDelegate(bool val);

        public ChangedDelegate equippedChanged;
        public ChangedDelegate selectedChanged;

        public IEquipmentData data;
        public EquipmentType equipmentType;
        public bool isEquipped;
        public bool isSelected;

        /// <summary>
        /// Setting either property stores the value and then raises its delegate. The constructor
        /// writes the fields directly, so creating the data raises no delegate.
        /// </summary>
        public bool IsEquipped
        {
            get
            {
                return isEquipped;
            }
            set
            {
                isEquipped = value;
                equippedChanged?.Invoke(value);
            }
        }
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                selectedChanged?.Invoke(value);
            }
        }

        public HeroInventoryItemData(IEquipmentData data, EquipmentType equipmentType, bool isEquipped, bool isSelected)
        {
            this.data = data;
            this.equipmentType = equipmentType;
            this.isEquipped = isEquipped;
            this.isSelected = isSelected;
        }
    }

    [SerializeField] private HeroInventoryItemCell[] equipmentItems;

    /// <summary>
    /// Cell i maps to data[startIndex + i]. For example, with 7 items and 3 cells, the row starting
    /// at 6 shows cell 0 and hides cells 1 and 2.
    /// </summary>
    public void SetData(ref List<HeroInventoryItemData> data, int startIndex, HeroInventoryItemCell.SelectedDelegate selected)
    {
        for (int i = 0; i < equipmentItems.Length; i++)
        {
            if (startIndex + i >= data.Count)
            {
                equipmentItems[i].gameObject.SetActive(false);
            }
            else
            {
                equipmentItems[i].gameObject.SetActive(true);
            }
        }
    }
}
