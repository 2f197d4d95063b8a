/*
 * Drives the my-shares tab of a guild profile. A header item shows either the player's own guild
 * seat or a seat they have listed for sale, and a scrolling list shows the guild fractions they
 * have bought. Data from SdkGuildHelper is turned into GuildSharesDataModel entries, which the
 * scroll view reads back through this component, its datasource and delegate. Header and row
 * buttons open confirm dialogs or popups, and each successful chain call posts an OnUpdateGuild
 * event instead of reloading here. Layout changes and list refreshes are async void and wait until
 * their targets are active in the hierarchy.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using Mirai;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.DataHelpers;
using Com.TheFallenGames.OSA.CustomParams;
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using Com.TheFallenGames.OSA.Util;
using Com.TheFallenGames.OSA.Util.PullToRefresh;

public class GuildProfileMySharesTab : MonoBehaviour, IGuildSharesBrowserDatasource, IGuildSharesBrowserDelegate
{
    /// <summary>
    /// Objects shown only in the in-guild layout, toggled together by SetInGuildLayout.
    /// </summary>
    [SerializeField]
    private GameObject[] myGuildInfoObjects;
    [SerializeField]
    private GuildShareItem myGuildItem;
    [SerializeField]
    private GuildShareItem mySellingSlotItem;
    [SerializeField] 
    private GuildShareBrowserScrollView shareBrowserScrollView;
    [SerializeField]
    private PullToRefreshBehaviour pullToRefreshBehaviour;

    [SerializeField]
    private RectTransform browserScrollViewRecTransform;
    /// <summary>
    /// Extra height, in sizeDelta units, added to the browser's y size when SetInGuildLayout gets
    /// true.
    /// </summary>
    [SerializeField]
    private float notInGuildBrowserHeightBonus;
    
    /// <summary>
    /// Browser size measured on the first SetInGuildLayout run. Later runs add the bonus to this
    /// stored value, so repeated calls never stack it.
    /// </summary>
    private Vector2? defaultBrowserSize;
    
    /// <summary>
    /// Stays null until the first load finishes, so GetDataCount reports 0 before then. Each load
    /// replaces the whole list.
    /// </summary>
    private List<GuildSharesDataModel> myGuildShares;

    /// <summary>
    /// Lets a newer SetInGuildLayout call cancel an older one that is still waiting for this object
    /// to become active.
    /// </summary>
    private CancellationTokenSource initViewSizeTokenSource;
    /// <summary>
    /// Plays the same role for RefreshBrowserView: cancelling ends a pending wait, and the
    /// exception that follows is caught and logged.
    /// </summary>
    private CancellationTokenSource refreshBrowserSource;

    public int currentGuildSharesPage { get; set; } = 1;
    public int guildSharesPageSize { get; set; } = 30;
    
    private SellSlotData sellingSlotData;

    private void Awake()
    {
        // On the own-guild item, the sell button sells the seat and the buy button burns it. On
        // the selling-slot item, the buy button cancels the listing and the sell button edits its
        // price.
        myGuildItem.onSellClicked.AddListener(OnMyGuildSellSeatClicked);
        myGuildItem.onBuyClicked.AddListener(OnMyGuildBurnSeatClicked);
        mySellingSlotItem.onBuyClicked.AddListener(OnCancelSelling);
        mySellingSlotItem.onSellClicked.AddListener(OnEditSelling);
        pullToRefreshBehaviour.OnRefreshWithSign.AddListener(OnRefreshWithSign);
        SetGuildShareBrowserDatasource(this);
        SetGuildShareBrowserDelegate(this);
    }

    private void OnDestroy()
    {
        myGuildItem.onSellClicked.RemoveListener(OnMyGuildSellSeatClicked);
        myGuildItem.onBuyClicked.RemoveListener(OnMyGuildBurnSeatClicked);
        mySellingSlotItem.onBuyClicked.RemoveListener(OnCancelSelling);
        mySellingSlotItem.onSellClicked.RemoveListener(OnEditSelling);
        pullToRefreshBehaviour.OnRefreshWithSign.RemoveListener(OnRefreshWithSign);
    }

    /// <summary>
    /// Only a zero or positive sign reloads the list. Negative pulls are ignored.
    /// </summary>
    private void OnRefreshWithSign(float sign)
    {
        if (sign >= 0)
            LoadMyGuildShareRecord();
    }

    public void SetGuildShareBrowserDatasource(IGuildSharesBrowserDatasource browserDatasource)
    {
        shareBrowserScrollView.Datasource = browserDatasource;
    }
    
    public void SetGuildShareBrowserDelegate(IGuildSharesBrowserDelegate browserDelegate)
    {
        shareBrowserScrollView.Delegate = browserDelegate;
    }

    /// <summary>
    /// Builds the header model for a guild seat, with a fixed quantity of 1, the guild's slotPrice
    /// as the price and a fixed miraiPoint of 20. Awaits one owner-name lookup.
    /// </summary>
    private async Task<GuildSharesDataModel> CreateMyGuildShareData(GuildData guildData)
    {
        var metadata = SdkGuildHelper.GetGuildMetadata(guildData);
        var guildOwnerName = await GetGuildOwnerName(guildData);
        
        return new GuildSharesDataModel
        {
            guildId = guildData._id,
            guildName = guildData.name,
            guildAvatar = metadata.avatar,
            guildLevel = metadata.level,
            guildLeader = guildOwnerName,
            sharesQuantity = 1,
            sharesPrice = guildData.slotPrice,
            miraiPoint = 20,
            guildRank = metadata.rank
        };
    }
    
    /// <summary>
    /// Both header items are hidden first, so only the branch that applies turns one back on. The
    /// layout counts as in-guild when the player has a guild or a listed seat exists.
    /// </summary>
    private async Task ShowMyActionData()
    {
        bool useInGuildLayout = SdkGuildHelper.HasGuild();
        
        mySellingSlotItem.gameObject.SetActive(false);
        myGuildItem.gameObject.SetActive(false);

        if (useInGuildLayout)
        {
            var myGuild = SdkGuildHelper.GetMyGuild();
            var myGuildData = await CreateMyGuildShareData(myGuild.Data);
            myGuildItem.ApplyData(-1, myGuildData);
            // The sell button is hidden while the player's guild profile is banned.
            myGuildItem.ShowSellButton(!APIManager.Data.VmMyInfo.MyInfo.user_guild_profile.is_banned);
            // A guild owner sees no header item at all. Both items stay hidden, but the in-guild
            // layout is still applied.
            if (!myGuild.MeIsOwner)
            {
                mySellingSlotItem.gameObject.SetActive(false);
                myGuildItem.gameObject.SetActive(true);
            }
            useGUILayout = true;
        }
        else
        {
            // This field is kept for the cancel and edit handlers. A null result leaves both items
            // hidden and selects the not-in-guild layout.
            sellingSlotData = await SdkGuildHelper.GetSellSlotData();
            if (sellingSlotData != null)
            {
                var guildData = sellingSlotData.guild;
                var sellingSlotGuildData = await CreateMyGuildShareData(guildData);
                // The listing price replaces the slotPrice that CreateMyGuildShareData copied from
                // the guild.
                sellingSlotGuildData.sharesPrice = sellingSlotData.price;
                mySellingSlotItem.ApplyData(-1, sellingSlotGuildData);
                mySellingSlotItem.gameObject.SetActive(true);
                myGuildItem.gameObject.SetActive(false);
                useGUILayout = true;
            }
        }
        useInGuildLayout = useInGuildLayout || sellingSlotData != null;
        SetInGuildLayout(useInGuildLayout);
    }

    /// <summary>
    /// Lets outside code show a listed seat directly, storing its SellSlotData so that cancel and
    /// edit act on that listing.
    /// </summary>
    public void SetMySellingSlotItem(GuildSharesDataModel model, SellSlotData sellingSlotData)
    {
        this.sellingSlotData = sellingSlotData;
        mySellingSlotItem.ApplyData(-1, model);
        mySellingSlotItem.gameObject.SetActive(true);
        myGuildItem.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Resets paging to page 1, swaps in a freshly fetched list and redraws it. On failure the
    /// loading indicator is turned off, the error is logged and the previous list stays in place.
    /// </summary>
    private async Task LoadMyGuildShareRecord()
    {
        try
        {
            shareBrowserScrollView.ShowLoadingObject(true);
            
            // Load all guild shares of user
            currentGuildSharesPage = 1;
            myGuildShares = await GetMySharesData();
            RefreshBrowserView();
            
            shareBrowserScrollView.ShowLoadingObject(false);
        }
        catch (Exception e)
        {
            shareBrowserScrollView.ShowLoadingObject(false);
            Logger.LogError("Load my guild share error | " + e.Message);
            Logger.LogException(e);
        }
    }

    /// <summary>
    /// Records whose guild is null are skipped. Each remaining record is converted one after
    /// another, so three records mean three price lookups and three owner lookups made in order.
    /// </summary>
    private async Task<List<GuildSharesDataModel>> GetMySharesData()
    {
        await SdkGuildHelper.FetchBoughtGuildShares();
        var shareData = new List<GuildSharesDataModel>();
        foreach (var record in SdkGuildHelper.boughtGuildShares)
        {
            if (record.guild == null) continue;
            shareData.Add(await CreateGuildShareData(record));
        }

        return shareData;
    }

    private async Task<GuildSharesDataModel> CreateGuildShareData(MyShareOfGuildData myShareOfGuildData)
    {
        var guildData = myShareOfGuildData.guild;
        // Prices the whole held amount, and keeps the returned index on the model as
        // sharePriceIndex.
        var sharePrice = await SdkGuildHelper.GetGuildSharePrice(guildData._id, myShareOfGuildData.amount, true);
        var metadata = SdkGuildHelper.GetGuildMetadata(guildData);
        var guildOwnerName = await GetGuildOwnerName(guildData);
        return new GuildSharesDataModel
        {
            guildId = guildData._id,
            guildAddress = guildData.address,
            guildName = guildData.name,
            guildAvatar = metadata.avatar,
            guildLevel = metadata.level,
            guildLeader = guildOwnerName,
            sharesQuantity = myShareOfGuildData.amount,
            sharesPrice = sharePrice.price,
            sharePriceIndex = sharePrice.index,
            miraiPoint = 20,
            guildRank = metadata.rank
        };
    }

    /// <summary>
    /// Cancelling the previous token makes any earlier call still waiting below throw, and the
    /// empty catch swallows that.
    /// </summary>
    public async void SetInGuildLayout(bool isInGuild)
    {
        if (initViewSizeTokenSource != null)
        {
            initViewSizeTokenSource.Cancel();
        }
        initViewSizeTokenSource = new CancellationTokenSource();
        try
        {
            foreach (var myGuildInfoObject in myGuildInfoObjects)
            {
                myGuildInfoObject.SetActive(isInGuild);
            }

            // Waits one Update frame after the toggle, then sends SetDirty to any component on
            // this GameObject that has it. DontRequireReceiver stops Unity raising an error when
            // none does.
            await UniTask.DelayFrame(1, PlayerLoopTiming.Update);
            SendMessage("SetDirty", SendMessageOptions.DontRequireReceiver);

            // Sizes can't be read or applied reliably while inactive, so the call waits until the
            // object is active or a newer call cancels it.
            if (!gameObject.activeInHierarchy)
            {
                await UniTask.WaitUntil(() => gameObject.activeInHierarchy, 
                    PlayerLoopTiming.Update, initViewSizeTokenSource.Token);
                initViewSizeTokenSource = null;
            }
            
            if (!defaultBrowserSize.HasValue)
            {
                defaultBrowserSize = browserScrollViewRecTransform.sizeDelta;
            }
            // Only y changes. For example, a default of (800, 600) with a bonus of 120 gives (800,
            // 720) for true and (800, 600) for false.
            browserScrollViewRecTransform.sizeDelta = isInGuild 
                ? defaultBrowserSize.Value + new Vector2(0, notInGuildBrowserHeightBonus)
                : defaultBrowserSize.Value;
        }
        catch {}
    }

    /// <summary>
    /// Waits until the scroll view is both active and enabled, initializes it once, and then
    /// redraws it from myGuildShares through GetDataAt and GetDataCount.
    /// </summary>
    public async void RefreshBrowserView()
    {
        if (refreshBrowserSource != null)
        {
            refreshBrowserSource.Cancel();
        }
        refreshBrowserSource = new CancellationTokenSource();
        try
        {
            if (!shareBrowserScrollView.gameObject.activeInHierarchy 
                || !shareBrowserScrollView.enabled)
            {
                await UniTask.WaitUntil(() => shareBrowserScrollView.gameObject.activeInHierarchy
                                              && shareBrowserScrollView.enabled,
                    PlayerLoopTiming.Update, refreshBrowserSource.Token);
                refreshBrowserSource = null;
            }
            if (!shareBrowserScrollView.IsInitialized)
            {
                shareBrowserScrollView.Init();
            }
            
            shareBrowserScrollView.RefreshView();
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }
    
    /// <summary>
    /// Both loads start without being awaited, and the object is activated straight after.
    /// RefreshBrowserView and SetInGuildLayout wait for activation, so the results apply whichever
    /// finishes first.
    /// </summary>
    public async Task Show()
    {
        ShowMyActionData();
        LoadMyGuildShareRecord();
        gameObject.SetActive(true);
    }
    
    public void Hide()
    {
        gameObject.SetActive(false);
    }
    
    /// <summary>
    /// The index is not used. The listing comes from sellingSlotData, which ShowMyActionData or
    /// SetMySellingSlotItem must have set, or the null dereference lands in the catch.
    /// </summary>
    private async void OnCancelSelling(int index)
    {
        try
        {
            await SdkGuildHelper.CancelSellSlot(sellingSlotData.guild.address);
            OnUpdateData("cancel_sell_slot");
        }
        catch (Exception e)
        {
            Logger.LogError("Cancel selling error | " + e.Message);
            Logger.LogException(e);
            UIPetopiaExtionsion.ShowException(this, e);
        }
    }
    
    /// <summary>
    /// Posts OnUpdateGuild with a tag naming the action that just succeeded. Redrawing is left to
    /// the event's listeners.
    /// </summary>
    private void OnUpdateData(string action)
    {
        var eventData = new UpdateGuildEventData(action);
        APIEventManager.Dispatcher.PostEvent(EventID.OnUpdateGuild, eventData);
    }
    
    /// <summary>
    /// Opens the price popup prefilled with the current listing. On confirm, OnEditSellingSlot
    /// sends the new price for the same guild address.
    /// </summary>
    private async void OnEditSelling(int index)
    {
        var metadata = SdkGuildHelper.GetGuildMetadata(sellingSlotData.guild);
        var guildOwnerName = await GetGuildOwnerName(sellingSlotData.guild);
        
        var properties = new SellSlotGuildWindowProperties
        {
            title = "Edit Seat Price",
            isEditSellingSlot = true,
            guildName = sellingSlotData.guild.name,
            rank = metadata.rank,
            level = metadata.level,
            guildAvatar = metadata.avatar,
            guildLeader = guildOwnerName,
            guildSlotPrice = sellingSlotData.price,
            onConfirmAction = OnEditSellingSlot
        };
        UIPetopiaExtionsion.ShowPopup(this, UINameType.SellSlotGuildWindow, properties, false);
    }
    
    private async void OnEditSellingSlot(double slotPrice)
    {
        try
        {
            await SdkGuildHelper.UpdatePriceSellSlot(sellingSlotData.guild.address, slotPrice);
            OnUpdateData("edit_sell_slot");
        }
        catch (Exception e)
        {
            Logger.LogError("Edit selling slot error | " + e);
            Logger.LogException(e);
            UIPetopiaExtionsion.ShowException(this, e);
        }
    }

    /// <summary>
    /// Burning only goes ahead once the player confirms, through OnConfirmBurnSlot.
    /// </summary>
    private void OnMyGuildBurnSeatClicked(int index)
    {
        string message =
            $"Burn your Guild seat means losing all your trophies.\\nAre you sure to lose all trophies?";
        UIPetopiaExtionsion.ShowConfirm(this, message, "Notice", OnConfirmBurnSlot,
            true, true, null, "Burn", "Cancel");
    }
    
    /// <summary>
    /// Failures are shown to the player but not logged, unlike the other chain actions here.
    /// </summary>
    private async void OnConfirmBurnSlot()
    {
        try
        {
            await SdkGuildHelper.BurnSlot();
            OnUpdateData("confirm_burn_slot");
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.ShowException(this, e);
        }
    }

    private async void OnMyGuildSellSeatClicked(int index)
    {
        string message =
            $"Selling your Guild seat means losing all your trophies.\\nAre you sure to lose all trophies?";
        UIPetopiaExtionsion.ShowConfirm(this, message, "Notice", ConfirmSellSeat,
            true, true, null, "Sell", "Cancel");
    }
    
    /// <summary>
    /// Opens the sell-seat popup prefilled with the player's guild and its slotPrice. The price the
    /// player confirms goes to OnSellSeatSuccess.
    /// </summary>
    private async void ConfirmSellSeat()
    {
        var myGuild = SdkGuildHelper.GetMyGuild();
        var metadata = SdkGuildHelper.GetGuildMetadata(myGuild.Data);
        var guildOwnerName = await GetGuildOwnerName(myGuild.Data);
        
        var properties = new SellSlotGuildWindowProperties
        {
            guildAvatar = metadata.avatar,
            guildName = myGuild.Data.name,
            guildSlotPrice = myGuild.Data.slotPrice,
            guildLeader = guildOwnerName,
            level = metadata.level,
            rank = metadata.rank,
            onConfirmAction = OnSellSeatSuccess
        };
        UIPetopiaExtionsion.ShowPopup(this, UINameType.SellSlotGuildWindow, properties, false);
    }

    private async void OnSellSeatSuccess(double slotPrice)
    {
        Debug.Log("On sell seat success");
        try
        {
            await SdkGuildHelper.SellSLot(slotPrice);
            OnUpdateData("sell_slot_success");
        }
        catch (Exception e)
        {
            Logger.LogError("Sell sell seat error | " + e.Message);
            Logger.LogException(e);
            UIPetopiaExtionsion.ShowException(this, e);
        }
    }
    
    /// <summary>
    /// Looks up the guild leader's name by a single user id. Any failure, including an empty result
    /// that makes index 0 throw, falls back to "New user".
    /// </summary>
    private async Task<string> GetGuildOwnerName(GuildData guild)
    {
        var userIds = new List<string> { SdkGuildHelper.GetGuildLeader(guild) };
        try
        {
            var userData = await SdkGuildHelper.SearchUserDatas(userIds);
            return SdkGuildHelper.GetUserName(userData[0]);
        }
        catch (Exception)
        {
            return "New user";
        }
    }
    
    /// <summary>
    /// Shows a loading screen while fetching how many fractions the player holds and the price of
    /// one. It is hidden on both the success and the error path before the popup or the error
    /// appears.
    /// </summary>
    public async void OnItemSellSharesClicked(int index)
    {
        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this, true);
            var data = GetDataAt(index);
            var myShareOfGuild = await SdkGuildHelper.GetMyBoughtShareOfGuild(data.guildId);
            var sharePrice = await SdkGuildHelper.GetGuildSharePrice(data.guildId, 1);
            var properties = new GuildSellBuyFractionWindowProperties
            {
                title = "Sell Fractions",
                guildId = data.guildId,
                guildName = data.guildName,
                rank = data.guildRank,
                guildMaster = data.guildLeader,
                avatar = data.guildAvatar,
                fractionPrice = sharePrice.price,
                level = data.guildLevel,
                fractionCountHave = myShareOfGuild,
                onConfirmAction = (amount, c, useCurrentPrice) =>
                {
                    // The lambda captures the row's model, so the sale goes to that guild's
                    // address even if the list is reloaded before confirming.
                    OnConfirmSellShare(data, amount, c, useCurrentPrice);
                }
            };
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            UIPetopiaExtionsion.ShowPopup(this, UINameType.SellBuyFractionWindow, properties, false);
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            UIPetopiaExtionsion.ShowException(this, e);
        }
    }

    private async void OnConfirmSellShare(GuildSharesDataModel data, int amount, long index, bool useCurrentPrice)
    {
        try
        {
            // Sells by guild address and amount only. The price index and the useCurrentPrice flag
            // are not passed on.
            await SdkGuildHelper.SellShare(data.guildAddress, amount);
            OnUpdateData("sell_share");
        }
        catch (Exception e)
        {
            Logger.LogError("Sell share error | " + e.Message);
            Logger.LogException(e);
            UIPetopiaExtionsion.ShowException(this, e);
        }
    }
    
    public async void OnItemBuySharesClicked(int index)
    {
        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this, true);
            var data = GetDataAt(index);
            // Asks for the unit price with the extra true flag, so the returned index can be held
            // in the popup.
            var sharePrice = await SdkGuildHelper.GetGuildSharePrice(data.guildId, 1, true);
            var properties = new GuildSellBuyFractionWindowProperties
            {
                title = "Buy Fractions",
                guildId = data.guildId,
                guildName = data.guildName,
                rank = data.guildRank,
                guildMaster = data.guildLeader,
                avatar = data.guildAvatar,
                fractionPrice = sharePrice.price,
                priceIndex = sharePrice.index,
                level = data.guildLevel,
                isBuyAction = true,
                onConfirmAction = (amount, c, useCurrentPrice) =>
                {
                    OnConfirmBuyShare(data.guildAddress, amount, c, useCurrentPrice);
                }
            };
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            UIPetopiaExtionsion.ShowPopup(this, UINameType.SellBuyFractionWindow, properties, false);
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            UIPetopiaExtionsion.ShowException(this, e);
        }
    }
    
    private async void OnConfirmBuyShare(string guildAddress, int amount, long index, bool useCurrentPrice)
    {
        try
        {
            // The price index is sent only when useCurrentPrice is true. For example, an index of
            // 42 is sent as 42 when the flag is true and as 0 when it is false.
            await SdkGuildHelper.BuyShares(guildAddress, amount, useCurrentPrice ? index : 0);
            OnUpdateData("buy_share");
        }
        catch (Exception e)
        {
            Logger.LogError("Buy share error | " + e.Message);
            Logger.LogException(e);
            UIPetopiaExtionsion.ShowException(this, e);
        }
    }

    /// <summary>
    /// Requires a loaded list and an index below GetDataCount. Otherwise the list access throws.
    /// </summary>
    public GuildSharesDataModel GetDataAt(int index)
    {
        return myGuildShares[index];
    }

    public int GetDataCount()
    {
        return myGuildShares?.Count ?? 0;
    }
}
