/*
 * Runs the shop screen. It filters the incoming bundles and sections, fills the section list and
 * the tab bar, and keeps the selected tab and the scroll position in step while the window is
 * fully shown. A tapped item is sent to one of four paths: a rewarded ad, a store in-app purchase,
 * a Razer purchase, or a purchase paid with game items. After a purchase succeeds, the window
 * reloads the shop list, applies it again through OnSetProperties and refetches player info. It
 * then shows a reward popup, and that popup can open a chain of hero unlock windows one at a time.
 * The fields isBuying and idShowHero carry state across these async steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using deVoid.UIFramework;
using Helper.Singleton;
using ThirdPartyServices.Razer;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

public class ShopWindow : BaseMainMenuWindow<ShopWindowProperties>
{
    /// <summary>
    /// Picks which sections are shown by matching their Category string against this enum's name,
    /// and picks the header title.
    /// </summary>
    [SerializeField] private ShopType shopType;
    [SerializeField] private string windowName;
    [SerializeField] private ShopSectionController shopSectionController;
    [SerializeField] private ShopTabSelection tabSelection;
    /// <summary>
    /// Holds a deferred LINQ query, so it is evaluated again on every enumeration; OnTabChanged
    /// indexes into it, so tab indices must follow this same Order-sorted sequence.
    /// </summary>
    private IEnumerable<ISectionData> sectionData;
    private IEnumerable<IShopItemData> shopItems;
    /// <summary>
    /// Blocks repeated taps on paid items; OnItemSelect sets it and ResetBuying clears it after 1.5
    /// seconds, whether or not the purchase has finished.
    /// </summary>
    public bool isBuying;
    /// <summary>
    /// Cursor into the list of heroes that ShowHero walks; ShowRewardCollectionPanel resets it to 0
    /// before each chain starts.
    /// </summary>
    private int idShowHero = 0;

    #region implements

    protected override void OnSetProperties(ShopWindowProperties props)
    {
        Debug.Log("Reload window ");
        // Keeps sections whose Category is null or equals the shop type's name, ordered by
        // ascending Order. For example, a Normal shop keeps sections with Category "Normal" or no
        // category.
        sectionData = props.sectionData
            .Where(section => section.Category == null || section.Category == shopType.ToString() ).OrderBy(section => section.Order);
        // The filter is deferred: expiry is checked against the clock each time shopItems is
        // enumerated, while ToList below fixes one snapshot for the section controller.
        shopItems = FilterExpiredItem(props.shopItems);
        shopSectionController.SetData(sectionData,shopItems.ToList());
        tabSelection.SetData(sectionData, shopSectionController.DicSectionPrefab, shopItems);
        
        if (shopType == ShopType.Normal)
        {
            props.HeaderBarWindowName =  "Shop";
        }
        else
        {
            props.HeaderBarWindowName =  "Razer Shop"; 
        }
        
        // Posts the updated properties so the header bar picks up the new window name.
        APIEventManager.Dispatcher.PostEvent(EventID.ChangeHeaderBarAppearance,props);
    }

    private IEnumerable<IShopItemData> FilterExpiredItem(IEnumerable<IShopItemData> items)
    {
        // An item stays only if it has not expired and has not reached its purchase limit.
        var result = items.Where(item => CheckValidItem(item) && !IsIapLimit(item));
        APIManager.Data.ShopViewModel.FilterShopList(result);
        return result;
    }

    private bool CheckValidItem(IShopItemData item)
    {
        // A TimeEnd of 0 means the item never expires.
        if(item.TimeEnd == 0) return true;
        // The comparison is strict, so an item whose TimeEnd equals the current timestamp is
        // already treated as expired.
        return TimeUtil.ToTimestamp(DateTime.Now) < item.TimeEnd;
    }

    private bool IsIapLimit(IShopItemData item)
    {
        // The limit applies only to items paid for with neither ads nor game items, and only when
        // Limit is above 0. Example: Limit 1 with AllPurchaseCount 1 hides the item; Limit 0 never
        // hides it.
        return !item.UseAd && !item.UseGameItem && item.Limit > 0 && item.AllPurchaseCount >= item.Limit;
    }

    protected override void AddListeners()
    {
        base.AddListeners();
        // These delegates are assigned rather than added, so calling AddListeners again replaces
        // them instead of stacking them.
        shopSectionController.onItemSelect = OnItemSelect;
        shopSectionController.onMiraiShopCallback = OnMiraiShopCallback;   
        // Tab and scroll listeners are attached only after the in-transition and removed after the
        // out-transition, so they never fire while the window is animating.
        InTransitionFinished += OnAnimationInFinished;
        OutTransitionFinished += OnAnimationOutFinished;
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        InTransitionFinished -= OnAnimationInFinished;
        OutTransitionFinished -= OnAnimationOutFinished;
    }

    private void OnAnimationInFinished(IUIScreenController obj)
    {
        tabSelection.onValueChanged.AddListener(OnTabChanged);
        shopSectionController.onScrollingIndexChanged.AddListener(OnScrollingIndexChanged);
        // isChange asks for a jump to a given tab. Gold maps to the last section, Gem to the
        // second-to-last, and anything else to section 0. With 5 sections, Gem gives index 3. Both
        // flags are cleared so the next opening does not jump again.
        if (Properties.isChange)
        {
            int type = 0;
            if (Properties.highlightTabIndex == ShopTabIndex.Gold)
            {
                type = shopSectionController.sections.Count - 1;
            }
            
            if (Properties.highlightTabIndex == ShopTabIndex.Gem)
            {
                type =  shopSectionController.sections.Count - 2;
            }
            tabSelection.SetSelect(type, true);
            shopSectionController.ForceScroll(type);
            Properties.isChange = false;
            Properties.highlightTabIndex = ShopTabIndex.None;
        }
    }

    private void OnAnimationOutFinished(IUIScreenController obj)
    {
        tabSelection.onValueChanged.RemoveListener(OnTabChanged);
        shopSectionController.onScrollingIndexChanged.RemoveListener(OnScrollingIndexChanged);
    }

    /// <summary>
    /// Keeps the tab bar in step with the section the user scrolls into.
    /// </summary>
    private void OnScrollingIndexChanged(int index)
    {
        tabSelection.SetSelect(index, true);
    }

    private void OnTabChanged(int index)
    {
        // Scrolls to the tapped tab's section, then looks up its name by the same index in the
        // materialised section list for tracking.
        shopSectionController.ScrollToSection(index);
        var section = sectionData.ToList()[index];
        TrackTabClick(section.Name);
    }

    private void TrackTabClick(string tabName)
    {
        // Tracking names are the tab name prefixed with "[Shop]", for example "[Shop]Gems".
        var buttonName = "[Shop]" + tabName;
        ButtonClickTrackingData trackingData = new ButtonClickTrackingData(UINameType.Undefined.ToString(),
            "event-id", "v2mobile_buttonClickEvent", buttonName,
            DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), "");
        APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.ButtonClick, trackingData);
    }

    #endregion

    public void OnGemClicked()
    {
        // Uses the same position rule as OnAnimationInFinished: gems are the second-to-last
        // section.
        tabSelection.SetSelect(shopSectionController.sections.Count - 2, true);
        shopSectionController.ScrollToSection(shopSectionController.sections.Count - 2);
    }

    public void OnCoinClicked()
    {
        // Coins are the last section.
        tabSelection.SetSelect(shopSectionController.sections.Count - 1, true);
        shopSectionController.ScrollToSection(shopSectionController.sections.Count - 1);
    }

    private async void OnMiraiShopCallback(IDictionary<string, string> dictionary)
    {
        // Handles data returned from the Mirai shop. A listingId triggers on-chain tracking, which
        // is not awaited; a tokenUri also refreshes the window and may grant a reward.
        if (dictionary == null) return;
        if (dictionary.TryGetValue("listingId", out string listingId))
        {
            CheckAndSendOnChainItemEvent(listingId);
        }

        // Without a tokenUri the method stops here, but any listing event above has already been
        // sent.
        if (!dictionary.TryGetValue("tokenUri", out var getLink)) return;
        string realUrl = UnityWebRequest.UnEscapeURL(getLink);
        try
        {
            // The order is: reload the shop list, refetch player info, then request the token
            // data. The loading screen is hidden before the result is checked.
            this.ShowApiLoadingScreen();
            await RefreshWindowData();
            await APIManager.Data.VmMyInfo.FetchMyInfo();
            MiraiShopData miraiShopData = await APIManager.Data.RequestMiraiShopTokenUri(realUrl);
            this.HideApiLoadingScreen();
            // A reward popup is shown only when the token data names an item_id; the id is
            // converted to a numeric game item id and paired with the amount.
            if (miraiShopData != null && !string.IsNullOrEmpty(miraiShopData.data.item_id))
            {
                var id = (int) GameItemIDHelper.ConvertFromString(miraiShopData.data.item_id);
                int amount = miraiShopData.data.amount;
                ShowRewardCollectionPanel(new List<KeyValuePair<int, int>> {new KeyValuePair<int, int>(id, amount)}, null, null);
                // The event id comes from the item name with spaces replaced by underscores, for
                // example "Gem Pack" becomes "Gem_Pack".
                APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.AirBridgeEvent, new BaseAirBridgeEventData(AirBridgeInstance.GetInAppPurchaseEventId(miraiShopData.name.Replace(" ", "_")), 1));
            }

            // Applies the Properties that RefreshWindowData replaced, which rebuilds the sections
            // and tabs.
            OnSetProperties(Properties);
        }
        catch (Exception e)
        {
            Logger.LogException(e);
            this.HideApiLoadingScreen();
            this.ShowException(e);
        }
    }

    private async void CheckAndSendOnChainItemEvent(string listingId)
    {
        try
        {
            var listingData =  await API.APIMiraiHub.GetMiraiShopDataBasedListingId(listingId);
            // Divides the listing amount by 10e+17, which is 1e18; an amount of 2.5e18 gives a
            // price of 2.5.
            var price = listingData.amount / 10e+17;
            // Builds the product name from the second metadata attribute's value; a value of "100"
            // gives "on_chain_100_diamonds".
            var productName = $"on_chain_{listingData.item.metadata.attributes[1].value}_diamonds";
            Debug.Log($"Listing ID: {listingId}, productName: {productName}, price: {price}");
            AirBridgeInstance.Instance.SubmitIAPEvent(productName, (float) price, listingData.item.metadata.name);
        }
        catch (Exception)
        {
        }
    }
    
    private void OnItemSelect(AShopItem shopItem, IShopItemData itemData)
    {
        // Ignores taps while the 1.5-second paid-purchase lock is active.
        if (isBuying)
            return;
        
        if (itemData == null)
        {
            Debug.LogError("no item for id: " + itemData?.Id);
            return;
        }

        // Items with price 0 that use ads are free and paid for with a rewarded ad. When Limit is
        // above 0, TodayPurchasedCount against Limit caps ad views per day.
        if (itemData.Price == 0f && itemData.UseAd)
        {
            if (itemData.Limit > 0 && itemData.TodayPurchasedCount >= itemData.Limit)
            {
                ToastNew.Show("You have no ads view today!", 1.5f);
            }
            else
            {
                WatchAd(itemData, shopItem.onPurchaseSuccess);
            }
        }
        else
        {
            // Items that do not use game items are bought with real money: ids starting with
            // "razer" go through Razer, all others through the app store. Game-item purchases
            // first ask the player to confirm.
            if (!itemData.UseGameItem)
            {
                if (IsRazerItem(itemData))
                {
                    RazerPurchase(itemData);
                }
                else
                {
                    PurchaseIap(itemData);
                }
            }
            else
            {
                var gameItemData = CombatSystem.Content.ContentManager.Instance.GetGameItem(itemData.ItemTypePrice);
                Game.UI.ControllerPopup.ShowIAPConfirm($"Are you sure you want to purchase {itemData.Name}", "Notice", itemData.Price, itemData.ItemTypePrice,() => {
                    PurchaseNonIap(itemData, shopItem.onPurchaseSuccess);
                }); 
            }
            // Only the paid branch sets the lock, so taps on ad items are not blocked.
            isBuying = true;
            ResetBuying();
        }
    }
        

    private async void ResetBuying()
    {
        await UniTask.Delay(TimeSpan.FromSeconds(1.5f));
        isBuying = false;
        
    }

    #region Watch Ads
    
    /// <summary>
    /// Checks that a rewarded ad for this item can be shown, then posts a ShowAds request;
    /// OnAdClosed decides the outcome and errors are only logged.
    /// </summary>
    private void WatchAd(IShopItemData item, Action<IShopItemData, Action> buySuccess = null)
    {
        if (!GoogleAdService.Instance.CanShowAd(AdType.Rewarded, item.AdItemName))
        {
            this.ShowConfirm("Cannot watch ads for now!\nPlease try again later", "");
            return;
        }

        var adData = new ShowAdEventData(AdType.Rewarded, item.AdItemName, reward => OnAdClosed(reward, item, buySuccess),
            error => { Debug.LogError(error); });
        APIEventManager.Dispatcher.PostEvent(EventID.ShowAds, adData);
    }

    #endregion Watch Ads

    #region Purchase

    /// <summary>
    /// Wraps the success and failure handlers with the item and posts them in a purchase request.
    /// The loading screen shown here is hidden by whichever handler runs.
    /// </summary>
    private void PurchaseIap(IShopItemData item)
    {
        Debug.Log("Purchase item by using IAP store " + item.Id);
        this.ShowApiLoadingScreen();
        var purchaseSuccessAction = new Action<PurchaseEventArgs>(args => { OnPurchaseIAPSuccess(item, args); });
        var purchaseFailureDescriptionAction =
            new Action<Product, PurchaseFailureDescription>((product, description) =>
            {
                OnPurchaseIAPFailureDescription(item, product, description);
            });
        var purchasefailureReasonAction = new Action<Product, PurchaseFailureReason>((product, reason) =>
        {
            OnPurchaseIAPFailureReason(item, product, reason);
        });
        Action<Product, Exception> getSignautreException = (product, exception) =>
        {
            OnPurchaseFailWithException(product, exception);
        };
        var purchaseParam = new PurchaseProductEventData(item.GetStoreIapProduct(), purchaseSuccessAction,
            purchaseFailureDescriptionAction, purchasefailureReasonAction, getSignautreException);
        // Passes the item's listed price along with the purchase request.
        purchaseParam.price = item.Price;
        APIEventManager.Dispatcher.PostEvent(EventID.PurchaseIapProduct, purchaseParam);
    }
    
    private bool IsRazerItem(IShopItemData item)
    {
        // The prefix check ignores case, so both "Razer_Gems" and "razer_gems" count as Razer
        // items.
        return item.Id.ToLower().StartsWith("razer");
    }
    
    private void RazerPurchase(IShopItemData item)
    {
        this.ShowApiLoadingScreen();
        // The callback receives a bundle id. Only an exact match with the requested item
        // continues; any other id just hides the loading screen.
        RazerService.Instance.Buy(item.Id, (bundleId) =>
        {
            if (bundleId == item.Id)
            {
                RazerPurchaseProcess(bundleId);
            }
            else
            {
                this.HideApiLoadingScreen();
            }
        }).Forget();
    }
    
    private void RazerPurchaseProcess(string id)
    {
        // Finds the item again in the current filtered shop list. If it is no longer listed, for
        // example because it has expired, an error dialog is shown instead of granting the reward.
        var item = shopItems.FirstOrDefault( i => i.Id == id);
        if (item != null)
        {
            OnPurchaseIAPSuccess(item, null);
        }
        else
        {
            this.ShowConfirm("Something went wrong! Please try again later!", "Purchase Error", null, true, false, null, "OK");
        }
    }

    private async void OnGoToMiraiBonus()
    {
        try
        {
            var data = await APIManager.Data.VmMyInfo.FetchMyInfo();
            OnMiraiShopCallback(await SdkGuildHelper.OpenMiraiShop(data.mirai_id));
        }
        catch (Exception e)
        {
            this.ShowException(e);
        }
    }
    
    private async void OnPurchaseFailWithException(Product product, Exception exception)
    {
        // Hides the loading screen and waits 150 ms before opening a dialog.
        this.HideApiLoadingScreen();
        
        await UniTask.Delay(150);

        // A ProcessingIAPTooLong error shows only its message and offers no problem report.
        if (exception is ProcessingIAPTooLong)
        {
            this.ShowConfirm(exception.Message);
            
            return;
        }
        
        // When the error dialog is confirmed, a feedback form opens. Submitting sends the receipt
        // and the error with the user's details; cancelling only logs them.
        Action clicked = () =>
        {
            Action<string, string, string> submitAction = (email,name,comment) =>
            {
                ToastNew.Show("Thank you for report a problem");
                SentryInstance.UserFeedBack("UserFeedback IAP Failed: " + product.receipt + " | " + exception.Message, email, name, comment);
            };
            Action cancelAction = () => {Logger.SentryDebugLog("Validate Failed: " + product.receipt + " | " + exception.Message);};
            this.ShowUserFeedback("Report a problem", "Please describe the problem ", submitAction, cancelAction);
        };
        
        this.ShowConfirm("An error has occurred when processing purchase!", "Error", clicked);
    }

    private async void BuyTest(IShopItemData item, Action<IShopItemData, Action> buySuccess = null)
    {
        try
        {
            this.ShowApiLoadingScreen();
            await APIManager.Data.ShopViewModel.BuyTest(item.GetStoreIapProduct());
            await APIManager.Data.VmMyInfo.FetchMyInfo();
            this.HideApiLoadingScreen();
            if (buySuccess != null)
            {
                buySuccess?.Invoke(item, () => { OnPurchaseIAPSuccess(item,null); });
            }
            else
            {
                OnPurchaseIAPSuccess(item,null);
            }
        }
        catch (Exception ex)
        {
            this.HideApiLoadingScreen();
            this.ShowException(ex);
        }
    }
    
    private void OnAdClosed(ShowAdEventData reward, IShopItemData item, Action<IShopItemData, Action> buySuccess)
    {
        // Only a fully watched ad grants the item, through the same server purchase path used for
        // game items.
        if (reward.isRewarded)
        {
            PurchaseNonIap(item, buySuccess);
        }
        else
        {
            this.ShowConfirm("You didn't finish the reward ads");
        }
    }

    /// <summary>
    /// Buys the item on the server, then refetches player info. If buySuccess is given, it receives
    /// the item plus a continuation and the reward popup is skipped; without it, the popup is
    /// shown. Failures hide the loading screen and show an error.
    /// </summary>
    private async void PurchaseNonIap(IShopItemData item, Action<IShopItemData, Action> buySuccess = null)
    {
        try
        {
            this.ShowApiLoadingScreen();
            await APIManager.Data.ShopViewModel.PurchaseNonIAp(item.Id);
            await APIManager.Data.VmMyInfo.FetchMyInfo();
            this.HideApiLoadingScreen();
            var isShowRewad = buySuccess == null;
            if (buySuccess != null)
            {
                buySuccess?.Invoke(item, () => { OnPurchaseNonIAPSuccess(item, isShowRewad); });
            }
            else
            {
                OnPurchaseNonIAPSuccess(item, isShowRewad);
            }
        }
        catch (Exception e)
        {
            this.HideApiLoadingScreen();
            this.ShowException(e, null, false, "", "Purchase Error");
            Logger.LogException(e);
        }
    }

    /// <summary>
    /// Order of steps: track, reload the shop list, apply it to the window, refetch player info,
    /// hide loading, then show the rewards.
    /// </summary>
    private async void OnPurchaseNonIAPSuccess(IShopItemData item, bool isShowRewad)
    {
        PostPurchaseNonIAPTrackEvent(item);
        await RefreshWindowData();
        OnSetProperties(Properties);
        await APIManager.Data.VmMyInfo.FetchMyInfo();
        Debug.Log("purchase iap success");
        this.HideApiLoadingScreen();
        ApplyItemBenefits(item, isShowRewad);
    }
    
    /// <summary>
    /// Matches the non-IAP success path, with 250 ms pauses before the shop reload and before the
    /// player info fetch; the reward popup is always requested.
    /// </summary>
    private async void OnPurchaseIAPSuccess(IShopItemData item, PurchaseEventArgs args)
    {
        PostPurchaseIAPTrackEvent(item);
        await UniTask.Delay(250);
        await RefreshWindowData();
        OnSetProperties(Properties);
        await UniTask.Delay(250);
        await APIManager.Data.VmMyInfo.FetchMyInfo();
        this.HideApiLoadingScreen();
        
        ApplyItemBenefits(item, true);
        Debug.Log("purchase iap success");
    }

    private void PostPurchaseNonIAPTrackEvent(IShopItemData item)
    {
        APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.AirBridgeEvent, new BaseAirBridgeEventData(AirBridgeInstance.GetInAppPurchaseEventId(item.Name), item.Price));
    }
    
    private void PostPurchaseIAPTrackEvent(IShopItemData item)
    {
    }
    
    private void OnPurchaseIAPFailureDescription(IShopItemData item, Product product, PurchaseFailureDescription description)
    {
        Debug.Log($"purchase item failed: <{item.Name}> - <{description.message}> - <{description.reason}>");
        this.HideApiLoadingScreen();
        // Turns the store's failure reason into a message for the player through
        // InAppPurchaseInstance.
        var error = InAppPurchaseInstance.GetPurchaseFailReason(description.reason);
        this.ShowConfirm(error, "Purchase Error", null, true, false, null, "OK");
    }
    
    private void OnPurchaseIAPFailureReason(IShopItemData item, Product product, PurchaseFailureReason reason)
    {
        Debug.Log($"purchase item failed: <{item.Name}> - <{reason}> - <{reason}>");
        this.HideApiLoadingScreen();
        // Same as the handler above, for store callbacks that pass only a reason.
        var error = InAppPurchaseInstance.GetPurchaseFailReason(reason);
        this.ShowConfirm(error, "Purchase Error", null, true, false, null, "OK");
    }
    
    public void ApplyItemBenefits(IShopItemData itemData, bool isShowReward)
    {
        // Bonus items are added only for non-Razer items whose AllPurchaseCount on the given item
        // object is 0, such as a first purchase.
        bool includeBonus = !IsRazerItem(itemData) && itemData.AllPurchaseCount == 0;
        if (isShowReward)
        {
            ShowRewardCollectionPanel(GetShopItemValues(itemData, includeBonus), GetShopEquipmentValues(itemData), GetShopHeroValues(itemData));
        }
    }
    
    private IEnumerable<int> GetShopHeroValues(IShopItemData itemData)
    {
        // Turns each hero id into an int for the reward popup and the hero chain.
        return itemData.HeroIds.Select(heroId => Convert.ToInt32(heroId));
    }

    private IEnumerable<KeyValuePair<int, int>> GetShopEquipmentValues(IShopItemData itemData)
    {
        // Pairs each equipment id with the rarity at the same index, so EquipmentRarity must be at
        // least as long as EquipmentIds.
        for (int i = 0; i < itemData.EquipmentIds.Count; i++)
        {
            int id = Convert.ToInt32(itemData.EquipmentIds[i]);
            yield return new KeyValuePair<int, int>(id, itemData.EquipmentRarity[i]);
        }
    }
    
    private IEnumerable<KeyValuePair<int, int>> GetShopItemValues(IShopItemData itemData, bool alsoGetBonus = false)
    {
        // Merges duplicate ids by adding their amounts. For ids [5,5,7] with amounts [10,20,3],
        // the result is (5,30) and (7,3).
        Dictionary<int, int> dictItems = new Dictionary<int, int>();
        for (var index = 0; index < itemData.ItemIds.Count; index++)
        {
            var itemId = Convert.ToInt32(itemData.ItemIds[index]);
            if (dictItems.ContainsKey(itemId))
            {
                dictItems[itemId] += itemData.ItemAmount[index];
            }
            else
            {
                dictItems.Add(itemId, itemData.ItemAmount[index]);
            }   
        }
        foreach (var item in dictItems)
        {
            yield return item;
        }
        // Bonus items are merged only among themselves, so an id can appear once as a base item
        // and again as a bonus. A null BonusItem list counts as empty.
        if(!alsoGetBonus) yield break;
        Dictionary<int, int> dictBonusItems = new Dictionary<int, int>();
        for (int index = 0; index < (itemData.BonusItem?.Count ?? 0); index++)
        {
            var itemId = Convert.ToInt32(itemData.BonusItem[index]);
            if (dictBonusItems.ContainsKey(itemId))
            {
                dictBonusItems[itemId] += itemData.BonusItemAmount[index];
            }
            else
            {
                dictBonusItems.Add(itemId, itemData.BonusItemAmount[index]);
            }
        }
        foreach (var item in dictBonusItems)
        {
            yield return item;
        }
    }
    
    private void ShowRewardCollectionPanel(IEnumerable<KeyValuePair<int, int>> items, 
        IEnumerable<KeyValuePair<int, int>> equipments, IEnumerable<int> heroes)
    {
        var dataReward = new RewardCollectedPopupProperties(items, equipments, heroes);
        // When the reward includes heroes, closing the popup starts the hero unlock chain from the
        // first hero.
        if (heroes != null && heroes.Count() > 0)
        {
            dataReward.OnClose = () =>
            {
                var heroIdlist = heroes.ToList();
                idShowHero = 0;
                ShowHero(heroIdlist);
            };
        }
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow,
            new OpenWindowEventData(UINameType.RewardCollectedPopup, dataReward));
    }
    
    /// <summary>
    /// Shows one hero unlock window at a time; each window's close handler moves the cursor forward
    /// and calls this again, and the chain ends when the cursor reaches the list's count.
    /// </summary>
    private void ShowHero(List<int> heroes)
    {
        if (idShowHero < heroes.Count)
        {
            var heroId = heroes[idShowHero];
            var param = new RewardHeroWindowProperties();
            param.IdHeroUnlock = heroId;
            param.onClose = () =>
            {
                idShowHero++;
                ShowHero(heroes);
            };
            // Starts a hero list reload without waiting for it, before each unlock window opens.
            APIManager.Data.VmListHero.ReloadHeroList().Forget();
            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow,
                new OpenWindowEventData(UINameType.RewardHero, param));
        }
    }

    /// <summary>
    /// Waits 500 ms, fetches the shop list, and stores its bundles and Order-sorted sections in
    /// Properties. Callers must then call OnSetProperties for the window to show them. Exceptions
    /// reach the caller.
    /// </summary>
    private async System.Threading.Tasks.Task RefreshWindowData()
    {
        try
        {
            await UniTask.Delay(500);
            var shopList = await APIManager.Data.ShopViewModel.FetchShopList();
            var items = ((IShopData)shopList).BundleDatas;
            var sections = ((IShopData)shopList).SectionDatas.OrderBy(s => s.Order);
            Properties.sectionData = sections;
            Properties.shopItems = items;
        }
        catch (Exception e)
        {
            throw e;
        }
    }
    #endregion

}
