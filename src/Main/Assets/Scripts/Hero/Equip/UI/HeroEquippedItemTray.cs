/*
 * Holds the six equipment slots shown for a hero: weapon, gloves, boots, armor, necklace and ring,
 * each a HeroEquipmentItem set in the inspector. ItemTrayData carries one piece of equipment data
 * per slot. Awake gathers the slots into an array in the same order for the loops in
 * ShowSelectedItem and ClearSelectedCell. onItemSelected is the event for reporting a chosen slot.
 */
using CombatSystem.Core;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.Events;

public class HeroEquippedItemTray : MonoBehaviour
{
    public struct ItemTrayData
    {
        public IEquipmentData weaponData;
        public IEquipmentData gloveData;
        public IEquipmentData bootData;
        public IEquipmentData armorData;
        public IEquipmentData necklaceData;
        public IEquipmentData ringData;

        public ItemTrayData(IEquipmentData weaponData, IEquipmentData gloveData, IEquipmentData bootData, IEquipmentData armorData, IEquipmentData necklaceData, IEquipmentData ringData)
        {
            this.weaponData = weaponData;
            this.gloveData = gloveData;
            this.bootData = bootData;
            this.armorData = armorData;
            this.necklaceData = necklaceData;
            this.ringData = ringData;
        }
    }

    [SerializeField] private HeroEquipmentItem weaponItem;
    [SerializeField] private HeroEquipmentItem gloveItem;
    [SerializeField] private HeroEquipmentItem bootItem;
    [SerializeField] private HeroEquipmentItem armorItem;
    [SerializeField] private HeroEquipmentItem necklaceItem;
    [SerializeField] private HeroEquipmentItem ringItem;


    public UnityEvent<HeroEquipmentItem> onItemSelected;

    private HeroEquipmentItem[] equipmentItems;

    private void Awake()
    {
        // Built in Awake so the array exists before Start runs and before other callers use it;
        // ShowSelectedItem compares these slots with the selected item by reference.
        equipmentItems = new HeroEquipmentItem[]{ weaponItem, gloveItem, bootItem, armorItem, necklaceItem, ringItem };
    }

    private void Start()
    {
    }

    private void OnDestroy()
    {
     
    }

    public void SetEquipmentsData(ItemTrayData data)
    {
        
    }

    private void ShowSelectedItem(HeroEquipmentItem selectedItem)
    {
        foreach (HeroEquipmentItem equipmentItem in equipmentItems)
        {
            if (equipmentItem == selectedItem)
            {
            }
        }
    }

    internal void ClearSelectedCell()
    {
        foreach (HeroEquipmentItem equipmentItem in equipmentItems)
        {
        }
    }
}
