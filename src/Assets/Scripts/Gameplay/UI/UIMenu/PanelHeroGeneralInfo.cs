/*
 * Shows a hero's equipment slots and level, and keeps each slot in step with equipment events.
 * Awake indexes the serialized slots by equipment type and subscribes to the change-equip and
 * equipment-level-up events until OnDestroy, so events arrive even while the panel is hidden.
 * Setup stores the hero properties and initializes every slot. The listeners and ReloadEquip later
 * reuse those stored properties and touch only the slot whose type matches the equipment in
 * question. Tapping a slot opens an equipment info panel at the position given through
 * InitPosSeeEquipInfo.
 */
using System;
using System.Collections.Generic;
using CombatSystem.Content;
using CombatSystem.Core;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
[Serializable]
public class HeroGeneralInfoProperties
{
    public HeroDataModel heroData;
    public bool isOtherUserProfile;
}
public class PanelHeroGeneralInfo : APanel
{
    [Header("Variables")]
    [SerializeField] private TMP_Text txtLevel;
    [SerializeField] List<EquipGeneralItem> equipGeneralItems;
    /// <summary>
    /// Screen position for the equipment info panel. It stays at Vector3.zero until
    /// InitPosSeeEquipInfo is called.
    /// </summary>
    private Vector3 _posSeeEquipInfo;
    private Dictionary<EquipmentType, EquipGeneralItem> DicEquipByType { get; set; } = new();
    private HeroGeneralInfoProperties _properties;
    private ScriptableUserEquipInventory equipInventory => UserInventoryManager.Instance.EquipInventoryData;
    private void Awake()
    {
        foreach (var item in equipGeneralItems)
        {
            // Dictionary.Add throws if two serialized slots share an equipment type, so each type
            // must appear only once in the list.
            DicEquipByType.Add(item.EquipType, item);
        }
        APIEventManager.Dispatcher.RegisterListener(EventID.ChangeEquip, ChangeEquipListener);
        APIEventManager.Dispatcher.RegisterListener(EventID.SuccessLevelUpEquipment, LevelUpEquipListener);
    }
    private void OnDestroy()
    {
        APIEventManager.Dispatcher.RemoveListener(EventID.ChangeEquip, ChangeEquipListener);
        APIEventManager.Dispatcher.RemoveListener(EventID.SuccessLevelUpEquipment, LevelUpEquipListener);
    }
    public void InitPosSeeEquipInfo(Vector3 pos)
    {
        _posSeeEquipInfo = pos;
    }

    public void Setup(HeroGeneralInfoProperties properties)
    {
        // Returns before storing the properties, so the listeners and ReloadEquip keep using
        // whatever the last successful Setup stored.
        if (properties.heroData == null)
        {
            Debug.LogError("NULL HERO DATA at Panel hero general info");
            return;
        }
        _properties = properties;
        
        foreach (var item in equipGeneralItems)
        {
            item.Init(properties.heroData, !properties.isOtherUserProfile, properties.isOtherUserProfile);
            // The handler is assigned rather than added, so repeated Setup calls leave one handler
            // per slot.
            item.OnSeeEquipment = OnSeeEquipInfo;
        }

        if (properties.isOtherUserProfile)
        {
            // Viewing another user's profile hides every slot's notification badge.
            TurnOffAllNotify();
        }
        // For example, level 5 displays as "Lv.5".
        txtLevel.text = $"Lv.{properties.heroData.level}";
    }
    private void ChangeEquipListener(object obj)
    {
        // The payload carries only the equipment id. The slot type comes from the inventory's
        // saved record, then from the content data for that record's ingame_id.
        var data = (ChangeEquipEventData)obj;

        EquipmentDataModel savedData = equipInventory.GetEquipSavedByKey(data.equipmentId);
        EquipmentType equipType = GetEquipType(savedData.ingame_id);

        DicEquipByType[equipType].Init(_properties.heroData, !_properties.isOtherUserProfile, false);
        DicEquipByType[equipType].PlayEquipedVfx();
    }
    private void LevelUpEquipListener(object obj)
    {
        EquipmentDataModel savedData = (EquipmentDataModel)obj;
        if (savedData == null) return;

        EquipmentType equipType = savedData.equipment_type;
        // An empty slot cannot hold the upgraded item, so nothing happens. Otherwise only the slot
        // holding the same equipment id takes the new record and refreshes its level display.
        if (DicEquipByType[equipType].SavedData == null) return;
        if (savedData.id == DicEquipByType[equipType].SavedData.id)
        {
            DicEquipByType[equipType].SavedData = savedData;
            DicEquipByType[equipType].PlayLevelUpVfx();
            DicEquipByType[equipType].SetLevel();
        }
    }
    public void ReloadEquip(EquipmentDataModel savedData)
    {
        EquipmentType equipType = GetEquipType(savedData.ingame_id);
        DicEquipByType[equipType].Init(_properties.heroData, !this._properties.isOtherUserProfile, false);

        // The equip effect plays only if the slot, after reinitializing, holds the same equipment
        // id as savedData.
        if (savedData.id == DicEquipByType[equipType].SavedData.id)
        {
            DicEquipByType[equipType].PlayEquipedVfx();
        }
    }
    private void TurnOffAllNotify()
    {
        for (int i = 0; i < equipGeneralItems.Count; i++)
        {
            equipGeneralItems[i].TurnOffNotify();
        }
    }
    private EquipmentType GetEquipType(int id)
    {
        return ContentManager.Instance.GetEquipmentData(id).EquipmentType;
    }
    private void OnSeeEquipInfo(EquipmentDataModel data)
    {
        PanelM.Open<EquipInfoInHeroPanel>().Setup(new EquipInfoInHeroProperties
        {
            panelPosition = _posSeeEquipInfo,
            equipSavedData = data,
            isOtherUserProfile = _properties.isOtherUserProfile,
            isOpenFromEquipmentSlot = true
        });
    }
}
