/*
 * Shows a guild's activity history in a recycling scroll list with pull-to-refresh, next to the
 * guild office detail panel. GuildHistory loads the first page of history, clears its per-index
 * model cache and resets the list. A pull in one direction reloads page one; a pull in the other
 * fetches the next page and appends it. The list asks GuildHistory for a count and for a model per
 * index; each model is made on first request and holds a task that looks up the acting user and
 * guild and turns the entry into a sentence. GuildActivityModel.visualSizeChanged is shared
 * between list and items: false asks for a rebuild and measurement, true means the height has been
 * handled.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Com.TheFallenGames.OSA.CustomParams;
using Cysharp.Threading.Tasks;
using Mirai;
using Newtonsoft.Json;
using RecycleScrollRect;
using UnityEngine;

/// <summary>
/// Serves as the list's datasource and coordinates the two loading paths (refresh and load-more),
/// which never run at the same time because each checks both flags.
/// </summary>
public class GuildHistory : MonoBehaviour, IGuildHistoryBrowserDatasource
{
    [SerializeField]
    private GuildOfficeDetail guildOfficeDetail;
    [SerializeField]
    private GuildHistoryScrollView historyScrollView;
    [SerializeField]
    private Com.TheFallenGames.OSA.Util.PullToRefresh.PullToRefreshBehaviour pullToRefreshBehaviour;

    public IGuildDatasource Datasource { get; set; }
    
    /// <summary>
    /// Item models keyed by their index in historyData, so the entries stay valid only while
    /// historyData keeps the same order; a refresh clears them.
    /// </summary>
    private Dictionary<int, GuildActivityModel> cachesHistory = new Dictionary<int, GuildActivityModel>();
    
    private List<Mirai.GuildHistory> historyData = new List<Mirai.GuildHistory>();
    /// <summary>
    /// 1-based page number last requested from the server; load-more increments it before fetching,
    /// and a refresh puts it back to 1.
    /// </summary>
    private int currentPage = 1;

    /// <summary>
    /// Together with isRefreshRecords, guards the async loaders: a call made while either is true
    /// returns at once and is not queued.
    /// </summary>
    private bool isLoadMoreRecords = false;
    private bool isRefreshRecords = false;
    
    private void Awake()
    {
        // The scroll view must have its datasource before any refresh runs, because RefreshData
        // waits for a non-null Datasource before resetting items.
        historyScrollView.Datasource = this;

        pullToRefreshBehaviour.OnRefreshWithSign.AddListener(OnPullRefresh);
        // A successful trophy claim reloads both the detail panel and page one of history, since
        // the claim can add a history entry.
        guildOfficeDetail.onClaimTrophySuccess = OnClaimTrophySuccess;
    }
    
    private void OnDestroy()
    {
        pullToRefreshBehaviour.OnRefreshWithSign.RemoveListener(OnPullRefresh);
    }

    /// <summary>
    /// Makes the object active first, so RefreshData's wait for an active scroll view can finish,
    /// then starts both loads without awaiting them.
    /// </summary>
    public async void Show()
    {
        gameObject.SetActive(true);

        LoadMyGuildDetail();
        LoadMyGuildHistory();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
    
    /// <summary>
    /// A negative sign means a pull at the end of the list and loads the next page; zero or
    /// positive reloads from page one.
    /// </summary>
    private void OnPullRefresh(float sign)
    {
        if (sign < 0)
        {
            LoadMoreRecord();
            return;
        }

        RefreshRecord();
    }

    private void RefreshRecord() {
        LoadMyGuildHistory();
    }

    private void OnClaimTrophySuccess() {
        LoadMyGuildDetail();
        LoadMyGuildHistory();
    }

    private async void LoadMoreRecord()
    {
        // Dropped rather than queued if a refresh or another load-more is already in flight.
        if (isRefreshRecords || isLoadMoreRecords)
            return;

        isLoadMoreRecords = true;

        try
        {
            
            // The page counter moves forward before the request, so the call asks for the page
            // after the last one loaded.
            currentPage++;
            List<Mirai.GuildHistory> historyModel = await SdkGuildHelper.GetMyGuildHistory(currentPage);

            if (historyData.Count == 0)
            {
                isLoadMoreRecords = false;
                return;
            }
            
            // New entries go after the existing ones, so cached indices for earlier entries stay
            // valid and only the appended range is inserted into the view, starting at the current
            // item count.
            historyData.AddRange(historyModel);
            
            historyScrollView.InsertItemsView(historyScrollView.GetItemsCount(), historyModel.Count);
            isLoadMoreRecords = false;
        }
        catch (System.Exception e)
        {
            isLoadMoreRecords = false;
            Logger.LogError($"Load more record | {e.Message}", null);
            Logger.LogException(e, context: null);
        }
    }

    /// <summary>
    /// Members are fetched and applied before the detail data; if either call throws, the panel's
    /// loading indicator is hidden and the error is logged.
    /// </summary>
    private async void LoadMyGuildDetail()
    {
        try
        {
            List<GuildMemberViewData> members = await Datasource.GetGuildMembers(SdkGuildHelper.GetMyGuildId(), true);
            guildOfficeDetail.SetMemberData(members);

            GuildOfficeDetailData detailData = await Datasource.GetMyGuildDetailData();
            guildOfficeDetail.SetData(detailData);
        }
        catch (System.Exception e)
        {
            guildOfficeDetail.ShowLoadingObject(false);
            Logger.LogError($"Load My Guild Detail Error | {e.Message}", null);
            Logger.LogException(e, context : null);
        }
    }

    /// <summary>
    /// Waits for the scroll view to be active, initialises it once, then waits for its datasource
    /// before resetting items to the current count; failures are shown to the user rather than only
    /// logged.
    /// </summary>
    private async Task RefreshData()
    {
        if (!historyScrollView.isActiveAndEnabled)
        {
            await UniTask.WaitUntil(() => historyScrollView.isActiveAndEnabled);
        }
        
        if (!historyScrollView.IsInitialized)
        {
            historyScrollView.Init();
        }
        
        try
        {
            await UniTask.WaitUntil(() => historyScrollView.Datasource != null);
            historyScrollView.RefreshView();
        }
        catch (System.Exception e)
        {
            UIPetopiaExtionsion.ShowException(this, e, null, false, "", "Notice");
        }
    }

    // IGuildHistoryBrowserDatasource
    public GuildActivityModel GetDataAt(int index)
    {
        GuildActivityModel model;

        // The first request for an index builds a model whose task starts fetching at once; later
        // requests return that same model, so each entry is fetched once per refresh.
        if (cachesHistory.ContainsKey(index))
        {
            model = cachesHistory[index];
        }
        else
        {
            Task<GuildActivityModelTask> data = FetchDataAt(index);
            model = new GuildActivityModel()
            {
                modelTask = data
            };
            cachesHistory.Add(index, model);
            PreloadData(data);
        }
        
        return model;
    }

    /// <summary>
    /// Awaits the fetch without using its result; the task itself stays on the model, where the
    /// item view reads it.
    /// </summary>
    private async void PreloadData(Task<GuildActivityModelTask> data)
    {
        await data;
    }
    
    /// <summary>
    /// Reads historyData[index] when called, so the index must be within the list that was current
    /// when the model was made.
    /// </summary>
    public async Task<GuildActivityModelTask> FetchDataAt(int index)
    {
        var data = historyData[index];
        List<SearchedUserData> searchedUsers = new List<SearchedUserData>();

        // The user lookup runs only when the entry names a user; otherwise the list stays empty
        // and GetActionContent falls back to the entry's address or a placeholder.
        if (data.user != null)
        {
            searchedUsers = await SdkGuildHelper.SearchUserDatas(new List<string>() { data.user.userId }, false);
        }

        var historyModel = GetHistoryData(data);
        var textContent = await GetActionContent(searchedUsers, historyModel, data?.user?.address ?? "");
        
        return new GuildActivityModelTask()
        {
            text = textContent,
            date = data.createdAt,
        };
    }

    /// <summary>
    /// Metadata arrives as a loosely typed value, is turned back into a string and deserialised
    /// into GuildHistoryMetadata; it stays null when the entry has none.
    /// </summary>
    private TransactionHistoryModel GetHistoryData(Mirai.GuildHistory history)
    {
        GuildHistoryMetadata metaData = null;
        
        if (history.metadata != null)
        {
            metaData = JsonConvert.DeserializeObject<GuildHistoryMetadata>(history.metadata.ToString());
        }

    
        // For "game-event" entries the real action lives in metadata: an entry with metadata
        // action "user_kill_boss" becomes type "user_kill_boss", while one without metadata keeps
        // type "game-event" and renders through the default case.
        if (history.type == "game-event")
        {
            return new TransactionHistoryModel(
                metaData == null ? history.type : metaData.action, 
                history.guild, 
                history.user?._id,
                history.amount, 
                history.price, 
                metaData);
        }
        else
        {
            return new TransactionHistoryModel(
                history.type, 
                history.guild, 
                history.user?._id,
                history.amount, 
                history.price, 
                metaData);
        }
    }

    private async Task<string> GetActionContent(List<SearchedUserData> searchedUsers, TransactionHistoryModel historyModel, string address)
    {
        // Name order: the first matching user's name, else the truncated address, else this
        // placeholder.
        string username = "Unknown users";
        
        if (searchedUsers != null && searchedUsers.Count > 0)
        {
            username = searchedUsers[0].GetUserName();
        }
        else if (!string.IsNullOrEmpty(address))
        {
            username = SdkGuildHelper.TrucateAddressString(address);
        }
        
        // The guild lookup runs for every entry, though only the create and update cases use its
        // result.
        var guildData = await SdkGuildHelper.GetGameServerGuildInfo(historyModel.guildId, false);

        switch (historyModel.type)
        {
            case "create_guild":
                return SdkGuildHelper.GuildHistoryContent.GetGuildCreateContent(guildData.name, username);

            case "update_guild":
                return GetUpdateGuildContent(username, guildData, historyModel);
            
            case "update_price_slot":
                return SdkGuildHelper.GuildHistoryContent.GetEditSellingSlotPrice(username, historyModel.price);

            case "cancel_sell_slot":
                return SdkGuildHelper.GuildHistoryContent.GetCancelSellSlot(username);

            case "sell_slot":
                return SdkGuildHelper.GuildHistoryContent.GetSellSlotContent(username, historyModel.price);

            case "buy_slot":
                return SdkGuildHelper.GuildHistoryContent.GetBuySlotContent(username, historyModel.price);

            case "sell_share":
                return SdkGuildHelper.GuildHistoryContent.GetSellShareContent(username, historyModel.amount, historyModel.price);

            case "buy_share":
                return SdkGuildHelper.GuildHistoryContent.GetBuyShareContent(username, historyModel.amount, historyModel.price);

            case "user_deal_damage_boss":
                return SdkGuildHelper.GuildHistoryContent.GetUserDealBossDamageContent(username, 
                    historyModel.metaData.damage, 
                    historyModel.metaData.boss_name);

            case "user_complete_quest":
                return SdkGuildHelper.GuildHistoryContent.GetUserCompleteQuest(username, 
                  historyModel.metaData.quest_name);
                    
            case "trophy_event_earned":
                return SdkGuildHelper.GuildHistoryContent.GetUserTrophiesEarned(username, 
                  historyModel.metaData.earned_trophies, historyModel.metaData.event_name);

            case "user_kill_boss":
                return SdkGuildHelper.GuildHistoryContent.GetUserKillBossContent(username, 
                    historyModel.metaData.boss_name);
                
            case "donate":
                // Metadata holds the item id as a string; it is converted to the numeric id and
                // looked up in loaded content to get the display name.
                int itemId = GameItemIDHelper.ConvertFromString(historyModel.metaData.item_id);
                var item = CombatSystem.Content.ContentManager.Instance.GetGameItem(itemId);
                return SdkGuildHelper.GuildHistoryContent.GetDonateContent(username, 
                    historyModel.metaData.amount, item.Name);

            case "burn_slot":
                return SdkGuildHelper.GuildHistoryContent.GetBurnSlotContent(username);

            case "kick":
                return SdkGuildHelper.GuildHistoryContent.GetKickContent(username);

            case "approve":
                return SdkGuildHelper.GuildHistoryContent.GetApproveContent(username);
            
            case "guild_owner_trophy_guild_earned":
                return SdkGuildHelper.GuildHistoryContent.GetOwnerClaimGuildTrophy(
                    historyModel.metaData.rank,
                    historyModel.metaData.earned_trophies, 
                    historyModel.metaData.event_name);

            // Unknown action types still render, naming the raw type so new server actions show up
            // instead of failing.
            default:
                return $"{username} did something in guild with action {historyModel.type}";
        }
    }

    /// <summary>
    /// Builds an edit message in which only changed fields are non-null, so the formatter can leave
    /// unchanged values out.
    /// </summary>
    private string GetUpdateGuildContent(string username, GameServerGuildInfo guildData, TransactionHistoryModel historyModel)
    {
        var prevGuild = historyModel.metaData?.prevGuild;
        var updatedGuild = historyModel.metaData?.updatedGuild;

        // Without both the previous and updated guild snapshots (or a previous id), no diff can be
        // made, so a generic sentence is returned.
        if (prevGuild == null || string.IsNullOrEmpty(prevGuild._id) || historyModel.metaData == null || prevGuild == null || updatedGuild == null)
        {
            return "Guild info has been updated";
        }

        var guildName = prevGuild.name.Equals(updatedGuild.name) ? null : updatedGuild.name;
        double? ownerPercentage = prevGuild.ProfitPercentConfig.GuildOwnerPercent != updatedGuild.ProfitPercentConfig.GuildOwnerPercent ? updatedGuild.ProfitPercentConfig.GuildOwnerPercent : (double?)null;
        double? sharePercentage = prevGuild.ProfitPercentConfig.SharesOwnerPercent != updatedGuild.ProfitPercentConfig.SharesOwnerPercent ? updatedGuild.ProfitPercentConfig.SharesOwnerPercent : (double?)null;
        // The slot share is passed only when another share changed. Example: owner 10 to 15,
        // shares 20 to 20 gives owner 15, shares null and slots set to the updated slot value; if
        // neither share changed, slots is null too.
        double? slotsPercentage = ownerPercentage == null && sharePercentage == null ? (double?)null : updatedGuild.ProfitPercentConfig.SlotsOwnerPercent;
        double? slotPrice = prevGuild.slotPrice != updatedGuild.slotPrice ? updatedGuild.slotPrice : (double?)null;
        
        return SdkGuildHelper.GuildHistoryContent.GetEditGuildContent(guildName, ownerPercentage, sharePercentage, slotsPercentage, slotPrice);
    }

    // IGuildHistoryBrowserDatasource
    public int GetDataCount()
    {
        return historyData.Count;
    }
    
    /// Refresh record
    private async void LoadMyGuildHistory()
    {
        // Dropped rather than queued if a refresh or load-more is already in flight.
        if (isRefreshRecords || isLoadMoreRecords)
            return;

        isRefreshRecords = true;
        
        try
        {
            currentPage = 1;
            
            historyData = await SdkGuildHelper.GetMyGuildHistory(currentPage);
            // The cache is cleared only after the new list arrives, because cached models are
            // indexed against the old list and would show the wrong entries.
            cachesHistory.Clear();
            // The refresh flag stays set until the view has been reset, so a load-more cannot
            // insert items into a view that is about to be rebuilt.
            await RefreshData();
            isRefreshRecords = false;
        }
        catch (System.Exception e)
        {
            isRefreshRecords = false;
            
            Logger.LogError($"Load my guild history error | {e.Message}");
            Logger.LogException(e, context: null);
        }
    }
}

/// <summary>
/// OSA-based list whose item count and item models come from the datasource; new items get measured
/// after binding and then rebuilt.
/// </summary>
public class GuildHistoryScrollView : Com.TheFallenGames.OSA.Core.OSA<BaseParamsWithPrefab, GuildHistoryViewHolder>
{
    [SerializeField]
    private GameObject loadingObject;
    
    [SerializeField]
    private bool freezeContentEnd;
    [SerializeField]
    private bool keepVelocityOnCountChange;

    public IGuildHistoryBrowserDatasource Datasource { get; set; }
    
    public void RefreshView()
    {
        // Rebuilds every item from the datasource count; existing views are rebound, which for
        // GuildHistory reuses cached models.
        ResetItems(Datasource.GetDataCount(), freezeContentEnd, false);
    }
    
    public void ShowLoadingObject(bool action)
    {
        loadingObject.gameObject.SetActive(action);
    }

    /// <summary>
    /// Inserts only the new range when OSA supports insertion at an index; otherwise falls back to
    /// a full reset to the datasource's new count.
    /// </summary>
    public void InsertItemsView(int index, int itemCount)
    {
        if (InsertAtIndexSupported)
            InsertItems(index, itemCount, freezeContentEnd, keepVelocityOnCountChange);
        else
            ResetItems(Datasource.GetDataCount(), freezeContentEnd, keepVelocityOnCountChange);
    }

    protected override GuildHistoryViewHolder CreateViewsHolder(int itemIndex)
    {
        var instance = new GuildHistoryViewHolder();

        // Important to set "becomeVisibleInTwinPassAction" because the new item might be accompanied by item(s) removal
        instance.Init(_Params.ItemPrefab, _Params.Content, itemIndex, true, true);

        return instance;
    }

    protected override void UpdateViewsHolder(GuildHistoryViewHolder newOrRecycled)
    {
        GuildActivityModel model = Datasource.GetDataAt(newOrRecycled.ItemIndex);
        
        newOrRecycled.UpdateViews(model);

        // A model whose height change was already handled is just rebound. Otherwise the holder is
        // marked for rebuild and a twin pass is scheduled, so the item is measured after its
        // content is set.
        if (model.visualSizeChanged)
            return;
        
        newOrRecycled.MarkForRebuild();
        ScheduleComputeVisibilityTwinPass(true);
    }

    protected override void OnItemHeightChangedPreTwinPass(GuildHistoryViewHolder viewsHolder)
    {
        base.OnItemHeightChangedPreTwinPass(viewsHolder);
        // We'll have to rebuild the item anyway, since its height has changed. At this time (twin pass), it will be
        // recycled and considered as new item. 
	   Datasource.GetDataAt(viewsHolder.ItemIndex).visualSizeChanged = true;
    }

    /// <summary>
    /// A new scroll view size can change item heights, so each model is reset to false, which
    /// forces a rebuild and re-measure on its next update.
    /// </summary>
    protected override void RebuildLayoutDueToScrollViewSizeChange()
    {
        SetAllModelsHavePendingSizeChange();
        
        base.RebuildLayoutDueToScrollViewSizeChange();
    }
    
    private void SetAllModelsHavePendingSizeChange()
    {
        // Calling GetDataAt for an index that is not yet cached creates its model and starts its
        // fetch.
        var count = Datasource.GetDataCount();

        for (int i = 0; i < count; i++)
        {
            Datasource.GetDataAt(i).visualSizeChanged = false;  
        }
    }
}

/// <summary>
/// Per-index item state kept in GuildHistory's cache; the task holds the rendered text and date,
/// and the flag records whether the measured height has been applied.
/// </summary>
public class GuildActivityModel
{
    public bool visualSizeChanged = false;
    public Task<GuildActivityModelTask> modelTask;
}

/// <summary>
/// Result of resolving one history entry: the sentence to show and the entry's creation time.
/// </summary>
public class GuildActivityModelTask
{
    public string text;
    public System.DateTime date;
}

/// <summary>
/// Binds a list item to its model through the GuildActivityItem component on the item's root.
/// </summary>
public class GuildHistoryViewHolder : Com.TheFallenGames.OSA.Core.BaseItemViewsHolder
{
    private GuildActivityItem guildItem;
    
    public override void CollectViews()
    {
        base.CollectViews();

        // Expects the item prefab's root to carry a GuildActivityItem, since UpdateViews uses it
        // without checking.
        guildItem = root.GetComponent<GuildActivityItem>();
    }

    public void UpdateViews(GuildActivityModel model)
    {
        guildItem.SetData(model);
    }

    public override void MarkForRebuild()
    {
        base.MarkForRebuild();
    }

    public override void UnmarkForRebuild()
    {
        base.UnmarkForRebuild();
    }
}
