/*
 * Window properties that carry the shop entries to list when the energy purchase window opens.
 */
using System;
using System.Collections.Generic;
using deVoid.UIFramework;


[Serializable]
public class EnergyPurchaseWindowProperties : WindowProperties
{
    public IEnumerable<IShopItemData> shopItems;
}
