/*
 * Backs the seven-day pack window. It looks up the pack in the shop view model and fills the
 * reward list once. A successful purchase removes the pack from the shop dictionary and hides its
 * main-menu button.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class SevenDayPackWindow : GodlPackWindow
{
  [SerializeField] private RewardCell rewardCellPrefab;
  [SerializeField] private Transform containerReward;
  public bool isInit =false;
  protected override void OnPropertiesSet()
  {
    base.OnPropertiesSet();
    
    if (shopItemData != null)
    {
      // isInit stops the reward cells from being added a second time when properties are set
      // again.
      if (isInit)
      {
        
        return;
      }

      isInit = true;
      SetReward();
    }
  }

  private void SetReward()
  {
   
    RewardCollectedPopup.SetRewardContainer(shopItemData, rewardCellPrefab, containerReward);
  }

  public override void Success()
  {
    shopViewModel.DicShopItemById.Remove(ShopViewModel.day7Pack);
    GetMainMenuManager().GetMainmenuWindown().ActiveDay7PackButton(false);
  }

  public override void SetItemData()
  {
    if (shopViewModel.DicShopItemById.ContainsKey(ShopViewModel.day7Pack))
    {
      shopItemData = shopViewModel.DicShopItemById[ShopViewModel.day7Pack];
    }
  }
}
