/*
 * Badge shown while EquipmentDataHelper.IsHaveNewItem reports a new item.
 */
using CombatSystem.Core;
using Helper;
using UnityEngine;

public class NotifyInventoryIcon : NotifyHeroIcon
{
    protected override bool isNotify => IsNotify();
    private bool IsNotify()
    {
        return EquipmentDataHelper.IsHaveNewItem();
    }
}
