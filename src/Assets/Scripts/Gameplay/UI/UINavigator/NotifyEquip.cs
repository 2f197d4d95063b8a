/*
 * Shows an equipment badge when feature 3 is unlocked and either an equipment slot is empty or
 * EquipmentDataHelper.IsHighestEquip returns true. It rechecks on enable and on each change-equip
 * event.
 */
using Helper;
using UnityEngine;

public class NotifyEquip : MonoBehaviour
{
    [SerializeField] private GameObject goNotify;

    private ScriptableUserEquipInventory equipInventory => UserInventoryManager.Instance.EquipInventoryData;
    private bool isNotify => (IsEmpty() || IsHighestEquip()) && IsUnlockFeature();

    private void OnEnable()
    {
        // Recomputed on every enable, so changes made while disabled still show.
        goNotify.SetActive(isNotify);
        APIEventManager.Dispatcher.RegisterListener(EventID.ChangeEquip, OnChangeEquip);
    }
    private void OnDisable()
    {
        APIEventManager.Dispatcher.RemoveListener(EventID.ChangeEquip, OnChangeEquip);
    }
    private void OnChangeEquip(object obj)
    {
        goNotify.SetActive(isNotify);
    }
    private bool IsEmpty()
    {
        return equipInventory.IsEmtpyEquipedItem();
    }
    private bool IsHighestEquip()
    {
        return EquipmentDataHelper.IsHighestEquip();
    }
    private bool IsUnlockFeature()
    {
        return UserInventoryManager.Instance.UserData.IsUnlockFeature(3);
    }
}
