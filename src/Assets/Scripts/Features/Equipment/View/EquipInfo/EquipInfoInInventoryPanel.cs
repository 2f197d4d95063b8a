/*
 * Inventory variant of the equipment info panel. It keeps the base level-up and fuse buttons,
 * always hides equip, unequip and swap, and hides its close button.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class EquipInfoInInventoryPanel : BaseEquipInfoPanel<EquipInfoInventoryProperties>
{
    [SerializeField] private GameObject btnClose;

    private void Start()
    {
        btnClose.SetActive(false);
    }

    protected override void CustomLoadData()
    {
        base.CustomLoadData();

        btnEquip.gameObject.SetActive(false);
        btnSwap.gameObject.SetActive(false);
        btnUnEquip.gameObject.SetActive(false);
    }
}
