/*
 * Reuses the gold pack window for the equipment pack by swapping the shop key and the main menu
 * button that is hidden after purchase.
 */
using UnityEngine;
public class EquipPackWindow : GodlPackWindow
{
    public override void SetItemData()
    {
        if (shopViewModel.DicShopItemById.ContainsKey(ShopViewModel.equipPack))
        {
            this.shopItemData = shopViewModel.DicShopItemById[ShopViewModel.equipPack];
        }
    }

    public override void Success()
    {
        // Dropping the entry from the local dictionary keeps later lookups from finding the bought
        // pack.
        this.shopViewModel.DicShopItemById.Remove(ShopViewModel.equipPack);
        this.GetMainMenuManager().GetMainmenuWindown().ActiveEquipPackButton(false);
    }
}
