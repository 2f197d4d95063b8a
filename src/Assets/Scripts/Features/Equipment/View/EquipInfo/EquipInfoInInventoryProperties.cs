/*
 * Inventory panel settings, with nothing added to the base equipment info properties.
 */
using System;

[Serializable]
public class EquipInfoInventoryProperties : BaseEquipInfoProperties
{
}
