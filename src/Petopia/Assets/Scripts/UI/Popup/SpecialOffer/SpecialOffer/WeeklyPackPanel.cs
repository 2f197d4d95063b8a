/*
 * Drives the weekly pack panel, where each serialized entry maps a shop item id to a
 * WeeklyPackItem whose click goes to BuyClick. Init initializes every item, waits until all report
 * complete layout, then loops a shine sequence over the buyable items. A purchase goes through the
 * ad, game-item or in-app path. Completing it refetches the shop list, shows the reward popup and
 * re-runs Init.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;


public class WeeklyPackItem : DailyPackItem
{
}
public class WeeklyPackPanel: MonoBehaviour
{
   [SerializeField] SerializedDictionary<string, WeeklyPackItem> DicWeeklyPackItem;

   /// <summary>
   /// Returns true as soon as any configured key is still in the shop dictionary, and false for an
   /// empty map or when none remain.
   /// </summary>
   public bool IsHaveBundle()
   {
      bool isHave = false;
      var shopViewModel = APIManager.Data.ShopViewModel;
      foreach (var VARIABLE in DicWeeklyPackItem)
      {
          if(shopViewModel.DicShopItemById.ContainsKey(VARIABLE.Key))
          {
             
              return true;
          }
      }

      return isHave;
   }
   private bool IsCompleteLayout()
   {
      foreach (var VARIABLE in DicWeeklyPackItem.Values)
      {
       
       
            if (!VARIABLE.IsComplete)
            {
               return false;
            }
            
        
      }

      return true;
   }
   private void OnDisable()
   {
      this.DOKill();
   }

   void Awake()
   {
      foreach (var VARIABLE in DicWeeklyPackItem)
      {
         VARIABLE.Value.OnClick.AddListener(BuyClick);
       
      }
   }
   void OnDestroy()
   {
      foreach (var VARIABLE in DicWeeklyPackItem)
      {
         VARIABLE.Value.OnClick.RemoveAllListeners();
       
      }
   }
   public async void Init()
   {
      // Kills the tweens that target this panel, so running Init again after a purchase does not
      // stack a second shine loop.
      this.DOKill();
      foreach (var VARIABLE in DicWeeklyPackItem)
      {
         VARIABLE.Value.Init(VARIABLE.Key.Trim());
      }
      // Polled every Update; if an item never sets IsComplete, the shine never starts.
      await UniTask.WaitUntil(()=>IsCompleteLayout(),PlayerLoopTiming.Update);
      
     
      StartShiny(1);
     
   }
   PurchaseHandle purchaseHandle = new PurchaseHandle();
   void BuyClick(IShopItemData itemData)
   {
     if (itemData != null)
     {
      

      // Ads are checked before game items, and items that use neither fall through to in-app
      // purchase.
      if (itemData.UseAd)
      {
         this.purchaseHandle.WatchAd(itemData,(IShopItemData data) => {
            CompleteBuy(itemData);
         });
         return;
      }
      
      if (itemData.UseGameItem)
      {
         this.purchaseHandle.PurchaseNonIap(itemData,(IShopItemData data) => {
            CompleteBuy(itemData);
         });
         return;
      }

      this.purchaseHandle.PurchaseIap(itemData,() => {CompleteBuy(itemData);});
     } 
     

   }
   public void StartShiny(float time)
   {
     var sq = DOTween.Sequence();
     foreach (var VARIABLE in DicWeeklyPackItem.Values)
     {
        if(VARIABLE.CanBuy)
          sq.Append(VARIABLE.StartShine(time));
     }
     // Adds a pause of half the shine time before the sequence repeats; for example, a time of 1
     // gives 0.5.
     sq.Append(DOVirtual.DelayedCall(time * 0.5f, () => {

     }));
     // Loops forever; SetTarget(this) lets the DOKill calls in Init and OnDisable stop it.
     sq.SetLoops(-1).SetTarget(this);
   }
   public async void CompleteBuy(IShopItemData data)
   {
     try
     {
     
      APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.AirBridgeEvent, new BaseAirBridgeEventData(AirBridgeInstance.GetInAppPurchaseEventId(data.GetStoreIapProduct()), data.Price));

      var shopViewModel = APIManager.Data.ShopViewModel;
      this.ShowApiLoadingScreen(true);
          
      
      await shopViewModel.FetchShopList();
      this.HideApiLoadingScreen();
      
      RewardCollectedPopup.SetRewardPopup(data); 

      Init();
     }
    catch (System.Exception ex)
    {
      // The loading screen is hidden here as well, since the exception may come from FetchShopList
      // after the screen was shown.
      this.HideApiLoadingScreen();
      this.ShowException(ex);

      
    }



    }
  
  
}
