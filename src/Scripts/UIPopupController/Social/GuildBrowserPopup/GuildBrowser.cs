/*
 * Drives a guild browser popup that lists guilds ranked by a server leaderboard, shows the
 * selected guild's details and pins the player's own guild item above the list. Show waits for a
 * Datasource, reads the player's guild state, then calls RefreshData, which loads the leaderboard
 * list once, fetches the first page and resets the selection to row 0. The scroll view pulls rows
 * through GetDataCount and GetDataAt, and GetDataAt builds each row's view model lazily into a
 * per-index cache with a one-minute lifetime. Name filtering, the sort dropdown and
 * pull-to-refresh all go back through RefreshData, while pulling up and reaching the trailing row
 * both page in more results through LoadMoreRecord. Share, slot, join and create actions go
 * straight to SdkGuildHelper and show any exception to the player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP.SignalRCore.Messages;
using Com.TheFallenGames.OSA.Data;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Firebase.RemoteConfig;
using JetBrains.Annotations;
using Mirai;
using MiraiClientSDK;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GuildBrowser : MonoBehaviour, IGuildBrowserDatasource, IGuildBrowserDelegate
{
    private IGuildDatasource datasource;
    /// <summary>
    /// Setting the datasource also hands it to the detail panel, so both read the player's guild
    /// state from the same source.
    /// </summary>
    public IGuildDatasource Datasource {
        get => datasource;

        set {
            datasource = value;
            guildBrowserDetail.Datasource = value;
        }
    }
    
    /// <summary>
    /// Pinned item for the player's own guild, shown above the list when that guild's row is not on
    /// screen.
    /// </summary>
    [SerializeField] private GuildBrowserItem currentGuildItem;
    
    [SerializeField] private TMP_Dropdown dropdownSortBy;

    [SerializeField] private TMP_InputField inputFilterName;
    
    [SerializeField] private GuildBrowserScrollView guildBrowserScrollView;

    [SerializeField] private GuildBrowserDetail guildBrowserDetail;

    [SerializeField] private Com.TheFallenGames.OSA.Util.PullToRefresh.PullToRefreshBehaviour pullToRefreshBehaviour;

    [SerializeField] private Button buttonCreateGuild;

    [SerializeField] private GameObject goEmptyList;

    /// <summary>
    /// Set once the leaderboard list and dropdown options have been filled, so later refreshes
    /// reuse them.
    /// </summary>
    private bool isListLeaderboardInitialized;

    /// <summary>
    /// Ranking boards in the same order as the dropdown options, so the dropdown value indexes this
    /// list directly.
    /// </summary>
    private List<LeaderboardData> listLeaderboard = new List<LeaderboardData>();
    
    /// <summary>
    /// Guilds loaded so far across all fetched pages; row indices in the scroll view and keys in
    /// cachesData refer to positions in this list.
    /// </summary>
    private List<GuildScoreData> listSortedGuild = new List<GuildScoreData>();

    /// <summary>
    /// 1-based page number of the last page fetched; RefreshData resets it to 1 and LoadMoreRecord
    /// moves it forward.
    /// </summary>
    private int currentPage = 1;

    private int pageSize = 25;

    /// <summary>
    /// Total number of matching guilds reported by the server, used to decide whether more pages
    /// remain.
    /// </summary>
    private int currentGuildCount = 0;

    /// <summary>
    /// Guards LoadMoreRecord so that only one page request runs at a time.
    /// </summary>
    private bool isLoadingMore = false;

    /// <summary>
    /// True while RefreshData is running; later refresh calls either return at once or wait on it.
    /// </summary>
    private bool isRefresh = false;

    /// <summary>
    /// Row index of the guild whose details are shown; pages and refreshes reset it to 0.
    /// </summary>
    private int currentSelectGuildIndex = 0;

    private bool isInGuild = false;

    /// <summary>
    /// True when the datasource reports a seat on sale; together with isInGuild it hides the create
    /// button and is passed to the detail panel.
    /// </summary>
    private bool hasSeatOnSale = false;

    private GuildDataModel currentGuildDataModel;

    /// <summary>
    /// Reading returns the text in the input field, while writing stores the value in filterValue
    /// and starts a new filtered refresh. RefreshData filters by filterValue and LoadMoreRecord
    /// filters by the getter.
    /// </summary>
    private string GuildNameFilter
    {
        get => inputFilterName.text;
        set
        {
            filterValue = value;
            OnInputFilterChanged();
        }
    }

    /// <summary>
    /// Per-row cache of the pending view model task, keyed by row index. It is cleared on every
    /// refresh because indices then point to different guilds.
    /// </summary>
    private Dictionary<int, CachedData<Task<GuildViewDataModel>>> cachesData =
        new Dictionary<int, CachedData<Task<GuildViewDataModel>>>();

    /// <summary>
    /// Name filter last applied to the list, sent with the first-page request in RefreshData.
    /// </summary>
    private string filterValue = "";
    /// <summary>
    /// Cancels the wait of a filter refresh that is queued behind a running refresh when a newer
    /// filter arrives.
    /// </summary>
    private CancellationTokenSource searchJobCTS;
    /// <summary>
    /// Debounce timer for typing; each keystroke replaces it.
    /// </summary>
    private CancellationTokenSource searchInputChangeCTS;
    /// <summary>
    /// Row index of the player's guild in listSortedGuild, or null when the player has no guild
    /// data or the guild is not in the loaded pages.
    /// </summary>
    private int? myGuildIndex;

    private void Awake()
    {
        // The scroll view asks this object for its row count and rows and reports clicks back to
        // it.
        guildBrowserScrollView.Datasource = this;
        guildBrowserScrollView.Delegate = this;
        currentGuildItem.onSelect = OnCurrentGuildSelect;
        dropdownSortBy.onValueChanged.AddListener(OnSortByValueChanged);
        pullToRefreshBehaviour.OnRefreshWithSign.AddListener(OnRefreshWithSign);
        guildBrowserDetail.onBuyShare = OnBuyShare;
        guildBrowserDetail.onBuySlot = OnBuySlot;
        guildBrowserDetail.onRefeshView = OnRefreshDetailView;
        guildBrowserDetail.onRequestJoin = OnRequestJoin;
        buttonCreateGuild.onClick.AddListener(OnCreateGuild);
        inputFilterName.onEndEdit.AddListener(OnInputFilterNameEndEdit);
        inputFilterName.onValueChanged.AddListener(OnInputFilterNameValueChanged);
    }

    /// <summary>
    /// Only the listeners added to Unity UI events are removed here; the callbacks on the detail
    /// panel and the pinned item are plain fields that are simply replaced.
    /// </summary>
    private void OnDestroy()
    {
        inputFilterName.onEndEdit.RemoveListener(OnInputFilterNameEndEdit);
        inputFilterName.onValueChanged.RemoveListener(OnInputFilterNameValueChanged);
        dropdownSortBy.onValueChanged.RemoveListener(OnSortByValueChanged);
        pullToRefreshBehaviour.OnRefreshWithSign.RemoveListener(OnRefreshWithSign);
        buttonCreateGuild.onClick.RemoveListener(OnCreateGuild);
    }

    /// <summary>
    /// Finishing an edit cancels any pending debounce and applies the value at once, so the same
    /// text is not applied again 500 ms later.
    /// </summary>
    private void OnInputFilterNameEndEdit(string value)
    {
        if (searchInputChangeCTS != null) {
            searchInputChangeCTS.Cancel();
            searchInputChangeCTS.Dispose();
            searchInputChangeCTS = null;
        }

        GuildNameFilter = value;
    }

    /// <summary>
    /// Debounces typing: each change cancels the previous delay and starts a new 500 ms wait, and
    /// only a wait that finishes applies the filter. Cancelling a wait throws, and the empty catch
    /// swallows that.
    /// </summary>
    private async void OnInputFilterNameValueChanged(string value)
    {
        if (searchInputChangeCTS != null) {
            searchInputChangeCTS.Cancel();
            searchInputChangeCTS.Dispose();
            searchInputChangeCTS = null;
        }

        searchInputChangeCTS = new CancellationTokenSource();
        try {
            await UniTask.Delay(TimeSpan.FromMilliseconds(500), ignoreTimeScale: false, PlayerLoopTiming.Update, cancellationToken: searchInputChangeCTS.Token);

            GuildNameFilter = value;
        }
        catch {
        }
    }

    private void OnSortByValueChanged(int value)
    {
        RefreshData();
    }

    /// <summary>
    /// Send request to server
    /// </summary>
    private void OnSearchGuildName(string guildName)
    {
        RefreshData();
    }

    /// <summary>
    /// A negative sign comes from pulling past the end of the list and loads the next page; any
    /// other sign reloads from page 1.
    /// </summary>
    private void OnRefreshWithSign(float sign)
    {
        if (sign < 0)
        {
            /// Handle load more event
            LoadMoreRecord();
        }
        else
        {
            /// Handle refresh event
            currentPage = 1;
            RefreshData();
        }
    }

    /// <summary>
    /// Any filter refresh that is still waiting is cancelled before a new one starts. Passing a
    /// cancellable token lets this refresh queue behind a running one instead of being dropped.
    /// </summary>
    private async void OnInputFilterChanged()
    {
        if (searchJobCTS != null)
        {
            searchJobCTS.Cancel();
            searchJobCTS.Dispose();
        }

        searchJobCTS = new CancellationTokenSource();
        await RefreshData(searchJobCTS.Token);
    }

    /// <summary>
    /// Appends the next page to the list. The page number is raised before the request and lowered
    /// again when nothing comes back, so a failed attempt asks for the same page next time. For
    /// example, from page 1 it requests page 2 and returns to 1 if that page is empty.
    /// </summary>
    private async void LoadMoreRecord()
    {
        if (isLoadingMore)
        {
            // Block when other call is running;
            return;
        }
        
        try {
            isLoadingMore = true;
            this.ShowApiLoadingScreen();
            currentPage++;
            // With no leaderboards there is no board to query, so the page increment is undone.
            if (listLeaderboard.Count != 0)
            {
                var fetchResult = await SdkGuildHelper.GetLeaderboard(GetCurrentSelectedLeaderboard(), 
                    currentPage, pageSize, GuildNameFilter);

                var moreData = fetchResult.data;
                
                if (moreData.Count != 0)
                {
                    currentGuildCount = fetchResult.count;
                    listSortedGuild.AddRange(moreData);
                    
                    // The player's guild may be in the new page, so its row index is looked up
                    // again across the whole list.
                    myGuildIndex = await CheckIfMyGuildIsInList(listSortedGuild, currentGuildDataModel);

                    // New rows are inserted at the end of the existing view instead of rebuilding
                    // it, which keeps the scroll position.
                    guildBrowserScrollView.InsertItemsView(guildBrowserScrollView.GetItemsCount(), moreData.Count());
                }
                else
                {
                    currentPage--;
                }
            }
            else
            {
                currentPage--;
            }

            this.HideApiLoadingScreen();
            isLoadingMore = false;
        }
        catch (Exception e) {
            this.HideApiLoadingScreen();
            isLoadingMore = false;
            this.ShowException(e);
        }
    }

    /// <summary>
    /// Compares each loaded guild's id with the player's guild id and returns the first matching
    /// index. It awaits the player's guild model inside the loop, so that task must complete for
    /// any match to be found.
    /// </summary>
    private async Task<int?> CheckIfMyGuildIsInList(List<GuildScoreData> listSortedGuild,
        GuildDataModel currentGuildData)
    {
        if (currentGuildData == null)
        {
            return null;
        }
        
        for (int i = 0; i < listSortedGuild.Count; i++)
        {
            if (listSortedGuild[i].guild._id == (await currentGuildData.model).guildId)
            {
                return i;
            }
        }

        return null;
    }

    /// <summary>
    /// The price index is passed only when the current price is used; otherwise 0 is sent.
    /// </summary>
    private async void OnBuyShare(string guildAddress, int amount, long index, bool useCurrentPrice)
    {
        try {
            await SdkGuildHelper.BuyShares(guildAddress, amount, useCurrentPrice ? index : 0);
        }
        catch (Exception e) {
            Logger.LogError("Buy share error | " + e.Message);
            Logger.LogException(e);
            this.ShowException(e);
        }
    }

    private async void OnBuySlot(string guildAddress)
    {
        try {
            // Buying a slot in a guild the player already belongs to is refused with only a log
            // message.
            if (SdkGuildHelper.IsInGuild(guildAddress))
            {
                Debug.Log("cannot buy guild slot if in guild");
                return;
            }

            await SdkGuildHelper.BuySlot(guildAddress);
            // Posts OnUpdateGuild with "buy_slot" after a successful purchase so listeners can
            // reload guild state.
            APIEventManager.Dispatcher.PostEvent(EventID.OnUpdateGuild, new UpdateGuildEventData("buy_slot"));

        }
        catch (Exception e) {
            Logger.LogError("Buy Slot error | " + e.Message);
            Logger.LogException(e);
            this.ShowException(e);
        }
    }

    /// <summary>
    /// Marking the cached entry as expired makes the next GetDataAt call fetch this row again, and
    /// re-clicking the row rebuilds the detail panel from that fresh fetch.
    /// </summary>
    private void OnRefreshDetailView()
    {
        if (cachesData.ContainsKey(currentSelectGuildIndex))
        {
            cachesData[currentSelectGuildIndex].forceExpired = true;
        }
        
        OnItemClicked(currentSelectGuildIndex);
    }

    private async void OnRequestJoin(string guildId)
    {
        try
        {
            this.ShowApiLoadingScreen();
            await SdkGuildHelper.RequestJoinGuild(guildId);
            this.HideApiLoadingScreen();
            ToastNew.Show("You request has been sent to the Guild Owner. You can comeback to purchase the seat after the request has been approved.");
            // The join status is part of the detail data, so the selected row is expired and
            // reselected to show the pending request.
            cachesData[currentSelectGuildIndex].forceExpired = true;
            OnItemClicked(currentSelectGuildIndex);
        }
        catch (Exception e)
        {
            this.HideApiLoadingScreen();
            this.ShowException(e);
        }
    }

    /// <summary>
    /// The player's guild must be loaded before RefreshData, because RefreshData uses it to find
    /// myGuildIndex and set the pinned item's highlight.
    /// </summary>
    public async void Show()
    {
        if (Datasource == null)
        {
            await UniTask.WaitUntil(() => Datasource != null);
        }

        SetIsInGuild(Datasource.IsInGuild());
        hasSeatOnSale = Datasource.HasSeatOnSale();
        // The create button shows only for a player who is in no guild and has no seat on sale.
        buttonCreateGuild.gameObject.SetActive(!hasSeatOnSale && !isInGuild);
        
        if (isInGuild)
        {
            SetMyGuild(await Datasource.GetMyGuildData());
        }

        await RefreshData();
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Opens the create-guild window with prefilled defaults; the window reports back through
    /// OnSubmitCreateGuild.
    /// </summary>
    private void OnCreateGuild()
    {
        var properties = new CreateGuildWindowProperties()
        {
            avatarCode = "guild_icon_carrot",
            guildSeatPrice = SdkGuildHelper.GetGuildMinimumSlotPrice(),
            guildMasterEarning = 10,
            guildFractionOwnerEarnings = 50,
            onSubmitCreateGuild = OnSubmitCreateGuild,
        };
        
        this.ShowPopup(UINameType.CreateGuildWindow, properties);
    }

    /// <summary>
    /// New guilds start with level 1 in their metadata, and OnUpdateGuild is posted with
    /// "create_guild" after creation succeeds.
    /// </summary>
    private async void OnSubmitCreateGuild(CreateGuildForm form)
    {
        try
        {
            var metadata = new GuildInfoMetadata()
            {
                description = form.guildDescription,
                avatar = form.avatar,
                level = 1
            };
            
            await SdkGuildHelper.CreateGuild(form.guildName, form.seatPrice, metadata, 
               form.masterEarning, form.fractionEarning);

            APIEventManager.Dispatcher.PostEvent(EventID.OnUpdateGuild, new UpdateGuildEventData("create_guild"));
        }
        catch (Exception e)
        {
            Logger.LogError("Create guild | " + e.Message);
            Logger.LogException(e);
            this.ShowException(e);
        }
    }

    /// <summary>
    /// Runs its fetch only once. Options are built in the same order as listLeaderboard so that the
    /// dropdown value maps to a board, and SetValueWithoutNotify selects the first board without
    /// firing OnSortByValueChanged and starting a second refresh.
    /// </summary>
    private async Task InitializeLeaderboardList()
    {
        try {
            if (!isListLeaderboardInitialized)
            {
                listLeaderboard = (await SdkGuildHelper.GetGuildListLeaderboard()).ToList();
                dropdownSortBy.options = listLeaderboard.Select(leaderboard => new TMP_Dropdown.OptionData(leaderboard.name)).ToList();
                dropdownSortBy.SetValueWithoutNotify(0);
                isListLeaderboardInitialized = true;
            }
        }
        catch (Exception e)
        {
            Logger.LogError("Initialize Leaderboard failed | " + e.Message);
            Logger.LogException(e);
            throw e;
        }
    }

    /// <summary>
    /// Replaces the loaded list with one page from the server and records the server's total count.
    /// RefreshData passes pageSize, so the limit default of 100 is not used there.
    /// </summary>
    private async Task LoadGuildListByLeaderboard(string leaderboardId, string filter = "", int page = 1, int limit = 100, CancellationToken cancellationToken = default)
    {
        try
        {
            var fetchResult = await SdkGuildHelper.GetLeaderboard(leaderboardId, page, limit, filter);
            listSortedGuild = fetchResult.data;
            currentGuildCount = fetchResult.count;
            myGuildIndex = await CheckIfMyGuildIsInList(listSortedGuild, currentGuildDataModel);
        }
        catch (Exception e)
        {
            Logger.LogError("Load guild list error | " + e.Message);
            Logger.LogException(e);
            throw e;
        }
    }

    /// <summary>
    /// Reads the board id at the dropdown position and throws if listLeaderboard is empty; callers
    /// check its count before calling.
    /// </summary>
    private string GetCurrentSelectedLeaderboard()
    {
        return listLeaderboard[dropdownSortBy.value]._id;
    }

    /// <summary>
    /// Refreshes are serialized: a call with a token that cannot be cancelled returns while another
    /// refresh runs, and a cancellable call yields each frame until the running one ends, giving up
    /// if it is cancelled first.
    /// </summary>
    public async Task RefreshData(CancellationToken cancellationToken = default)
    {
        if (isRefresh && !cancellationToken.CanBeCanceled)
        {
            return;
        }

        while (isRefresh)
        {
            await UniTask.Yield();
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }
        }

        try {
            // The cache is keyed by row index and the rows are about to be replaced, so entries
            // from the old list must not survive.
            cachesData.Clear();
            this.ShowApiLoadingScreen();
            isRefresh = true;
            await InitializeLeaderboardList();
            currentPage = 1;

            if (listLeaderboard.Count != 0)
            {
                await LoadGuildListByLeaderboard(GetCurrentSelectedLeaderboard(),
                    filterValue, currentPage, pageSize);

                goEmptyList.SetActive(listSortedGuild.Count == 0);
                // Waits until the scroll view is wired to this object before the view is
                // refreshed.
                await UniTask.WaitUntil(() => guildBrowserScrollView.Datasource != null &&
                                              guildBrowserScrollView.Delegate != null);
            }

            currentSelectGuildIndex = 0;

            guildBrowserScrollView.RefreshView();

            // Updates the pinned item's highlight for row 0, which becomes the selected row.
            CheckSelectItemIsCurrent(currentSelectGuildIndex);

            // Waits until the end of the current frame's player loop before building the detail
            // data.
            await UniTask.Yield(PlayerLoopTiming.LastPostLateUpdate);

            var getGuildBrowserDetailDataTask = GetGuildDetailData(currentSelectGuildIndex);
            guildBrowserDetail.SetData(getGuildBrowserDetailDataTask, isInGuild, hasSeatOnSale);

            this.HideApiLoadingScreen();
            isRefresh = false;
        }
        catch (Exception e) {
            Logger.LogError("Refresh data | " + e.Message);
            Logger.LogException(e);
            this.HideApiLoadingScreen();
            isRefresh = false;
            this.ShowException(e);
        }
    }

    /// <summary>
    /// Rows at or past the loaded count get an empty placeholder model. Reaching one also requests
    /// the next page when more than 10 rows are loaded, the index is within the last 10 and the
    /// server total is larger. For example, with 25 loaded and a total of 60, index 25 passes all
    /// three checks and loads page 2.
    /// </summary>
    public GuildDataModel GetDataAt(int index)
    {
        if (index >= listSortedGuild.Count)
        {
            if (listSortedGuild.Count > 10 && index > listSortedGuild.Count - 10 &&
                listSortedGuild.Count < currentGuildCount)
            {
                LoadMoreRecord();
            }
            return new GuildDataModel()
            {
                selectedGuildIndex = currentSelectGuildIndex,
                model = null,
                isEmptyModel = true
            };
        }

        // Each row request also updates the pinned item: it stays visible when the player's guild
        // is not loaded and shows otherwise only while that guild's row is off screen.
        if (isInGuild)
        {
            if (myGuildIndex == null)
            {
                ShowMyGuildDiv(true);
            }
            else
            {
                ShowMyGuildDiv(!guildBrowserScrollView.CheckItemVisible((int)myGuildIndex));
            }
        }

        // A missing or invalid entry is replaced by a new fetch task with a one-minute lifetime.
        // The old entry is removed first because Dictionary.Add throws on a duplicate key.
        if (!cachesData.ContainsKey(index) || !cachesData[index].IsValid())
        {
            var data = FetchGuildDataAt(index);
            if (cachesData.ContainsKey(index))
                cachesData.Remove(index);
            
            cachesData.Add(index, new CachedData<Task<GuildViewDataModel>>()
            {
                cachedTime = DateTime.Now,
                lifeTime = TimeSpan.FromMinutes(1),
                data = data,
            });
            
            PreloadGuildData(data);
        }
        
        return new GuildDataModel()
        {
            selectedGuildIndex = currentSelectGuildIndex,
            model = cachesData[index].data,
        };
    }

    /// <summary>
    /// Awaits the fetch so that any failure is logged here instead of going unobserved; callers
    /// still get the same task through the cache.
    /// </summary>
    private async void PreloadGuildData(Task<GuildViewDataModel> data)
    {
        try
        {
            if (data == null)
            {
                return;
            }

            await data;
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// Builds a row's view model from several requests. Member count leaves out banned members and
    /// the guild master. The result is null when the index is past the list or
    /// GetGameServerGuildInfo returns null, which that helper does whenever its request fails.
    /// </summary>
    [CanBeNull] public async Task<GuildViewDataModel> FetchGuildDataAt(int index)
    {
        try
        {
            if (index >= listSortedGuild.Count)
            {
                return null;
            }
            
            var guildData = listSortedGuild[index].guild;

            var guildMetadata = SdkGuildHelper.GetGuildMetadata(guildData);
            var gameServerGuildInfo = await GetGameServerGuildInfo(guildData._id);
            var guildMemberList = await APIManager.Data.GuildViewModel.GetGuildMember(guildData._id);
            var guildMemberCount = 
                guildMemberList
                .Where(member => (!member.is_banned && member.role != "GUILD_MASTER")).Count();

            if (gameServerGuildInfo == null)
            {
                return null;
            }

            var guildOwnerName = await GetGuildOwnerName(guildData);
            var slotPrice = await SdkGuildHelper.GetGuildBuySlotPrice(guildData._id, guildData.slotPrice, false);

            var viewModelData = new GuildViewDataModel()
            {
                guildRank = guildMetadata.rank,
                guildAddress = guildData.address,
                guildId = guildData._id,
                guildName = guildData.name,
                guildAvatar = guildMetadata.avatar,
                guildLeader = guildOwnerName,
                guildLevel = guildMetadata.level,
                metadata = guildMetadata,
                socialViewData = SdkGuildHelper.GetGuildVerifiedSocial(guildData),
                guildMember = guildMemberCount,
                guildMaxMember = gameServerGuildInfo.slot,
                slotPrice = slotPrice,
                guildTrophy = gameServerGuildInfo.trophy,
                guildFractionOwnersEarnings = guildData.ProfitPercentConfig.SharesOwnerPercent,
                guildMasterEarnings = guildData.ProfitPercentConfig.GuildOwnerPercent,
                isCurrentGuild = SdkGuildHelper.IsInGuild(guildData.address),
            };

            return viewModelData;
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    /// <summary>
    /// By default a failure yields null instead of an exception; throwException lets a caller see
    /// the error.
    /// </summary>
    private async Task<GameServerGuildInfo> GetGameServerGuildInfo(string guildId, bool forcedFetch = false, bool throwException = false)
    {
        try {
            return await SdkGuildHelper.GetGameServerGuildInfo(guildId, forcedFetch);
        }
        catch (Exception e)
        {
            if (throwException)
            {
                throw e;
            }

            return null;
        }
    }

    /// <summary>
    /// Looks up the leader's user record to get a display name and falls back to "New user" on any
    /// exception.
    /// </summary>
    private async Task<string> GetGuildOwnerName(GuildData guild)
    {
        var guildMasterId = SdkGuildHelper.GetGuildLeader(guild);
        var guildMaster = new List<string>()
        {
            guildMasterId
        };

        try
        {
            var fetchResult = (await SdkGuildHelper.SearchUserDatas(guildMaster));
            return SdkGuildHelper.GetUserName(fetchResult[0]);
        }
        catch (Exception e)
        {
            return "New user";
        }
    }

    /// <summary>
    /// One extra row beyond the loaded guilds; GetDataAt answers it with a placeholder, and
    /// requesting it can trigger loading the next page.
    /// </summary>
    public int GetDataCount()
    {
        return (listSortedGuild?.Count ?? 0) + 1;
    }

    /// <summary>
    /// Highlights the pinned item only when the given row holds the player's own guild. Placeholder
    /// rows leave the highlight unchanged.
    /// </summary>
    private async void CheckSelectItemIsCurrent(int index)
    {
        var dataModel = GetDataAt(index);
        
        if (dataModel == null || dataModel.isEmptyModel)
        {
            return;
        }
        
        var guildData = await dataModel.model;
        
        if (currentGuildDataModel != null) {
            var currentGuild = await currentGuildDataModel.model;
            currentGuildItem.ActiveHighlight(guildData.guildId == currentGuild.guildId);
        }
        else {
            currentGuildItem.ActiveHighlight(false);
        }
    }

    /// <summary>
    /// The selection index is set before the view refresh so that rows draw their selected state
    /// from the new value; the detail panel then gets data built from the clicked row's model.
    /// </summary>
    public async void OnItemClicked(int index) {
        currentSelectGuildIndex = index;
        guildBrowserScrollView.Refresh();

        var viewModelData = await GetDataAt(index).model;
        
        guildBrowserDetail.SetData(GetGuildDetailData(viewModelData), isInGuild, hasSeatOnSale);

        if (currentGuildDataModel != null) {
            var currentGuild = await currentGuildDataModel.model;
            currentGuildItem.ActiveHighlight(viewModelData.guildId == currentGuild.guildId);
        }
        else {
            currentGuildItem.ActiveHighlight(false);
        }
    }
    
    /// <summary>
    /// Shows the player's own guild in the detail panel, then moves the list selection to that
    /// guild's row when it is loaded; if no loaded row matches, the selection index stays as it
    /// was. The fallback task lets a placeholder row's null model be awaited.
    /// </summary>
    private async void OnCurrentGuildSelect(int index)
    {
        var currentSelectViewModelData = await (GetDataAt(currentSelectGuildIndex).model ?? Task.FromResult<GuildViewDataModel>(null));

        var data = await currentGuildDataModel.model;
        var getGuildBrowserDetailTask = GetGuildDetailData(data);
        
        guildBrowserDetail.SetData(getGuildBrowserDetailTask, isInGuild, hasSeatOnSale);
        currentGuildItem.ActiveHighlight(true);

        if (currentSelectViewModelData?.guildId == data.guildId)
        {
            return;
        }

        for (var i = 0; i < listSortedGuild.Count; i++)
        {
            if (listSortedGuild[i].guild._id == data.guildId)
            {
                currentSelectGuildIndex = i;
                break;
            }
        }

        guildBrowserScrollView.Refresh();
    }

    /// <summary>
    /// Placeholder rows have no model task, so a completed null task stands in and the overload
    /// below returns null for it.
    /// </summary>
    private async Task<GuildBrowserDetailData> GetGuildDetailData(int index)
    {
        var guildData = await (GetDataAt(index).model ?? Task.FromResult<GuildViewDataModel>(null));
        return await GetGuildDetailData(guildData);
    }

    /// <summary>
    /// Gathers live data for the panel: game server info with forcedFetch true, the player's join
    /// request status, the total shares of the guild, the price and index for a single share, and
    /// the slot price. Other fields are copied from the row's view model.
    /// </summary>
    private async Task<GuildBrowserDetailData> GetGuildDetailData(GuildViewDataModel guildData)
    {
        if (guildData == null)
        {
            return null;
        }
        try
        {
            var gameGuildData = await GetGameServerGuildInfo(guildData.guildId, forcedFetch: true);
            var joinRequestStatus = await APIManager.Data.GuildViewModel.GetJoinGuildRequestStatus(guildData.guildId, default);
            await SdkGuildHelper.GetGuildSharePrice(guildData.guildId, 1, isBuy: true);
            var totalShareOfGuild = await SdkGuildHelper.GetTotalSharesOfGuild(guildData.guildId);
            var sharePrice = await SdkGuildHelper.GetGuildSharePrice(guildData.guildId, 1, isBuy: true);
            var slotPrice = await SdkGuildHelper.GetGuildBuySlotPrice(guildData.guildId, guildData.slotPrice, false);

            var detailData = new GuildBrowserDetailData
            {
                gameServerGuildInfo = gameGuildData,
                joinRequestStatus = joinRequestStatus,
                socialViewData = guildData.socialViewData,
                guildId = guildData.guildId,
                guildLeader = guildData.guildLeader,
                guildAddress = guildData.guildAddress,
                metadata = guildData.metadata,
				guildName = guildData.guildName,
                guildRank = guildData.metadata.rank,
                guildCurrentMember = guildData.guildMember,
                guildMaxMember = guildData.guildMaxMember,

                guildSharePrice = sharePrice.price,
                guildSharePriceIndex = sharePrice.index,
                guildSlotPrice = slotPrice,
                guildLevel = guildData.guildLevel,
                guildFractionOwnersEarnings = guildData.guildFractionOwnersEarnings,
                guildMasterEarnings = guildData.guildMasterEarnings,
                
                guildSeatOwnerEarnings = 1 - (guildData.guildFractionOwnersEarnings + guildData.guildMasterEarnings),

                totalFractionSold = totalShareOfGuild,
            };

            return detailData;
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    /// <summary>
    /// Changes the pinned item's visibility along with the stored flag.
    /// </summary>
    public void SetIsInGuild(bool value)
    {
        isInGuild = value;
        ShowMyGuildDiv(value, true);
    }

    /// <summary>
    /// Only the value argument affects the result; the pinned item's active state follows it
    /// directly.
    /// </summary>
    public void ShowMyGuildDiv(bool value, bool force = false)
    {
        currentGuildItem.gameObject.SetActive(value);
    }

    /// <summary>
    /// A null argument clears the stored guild but leaves the pinned item's last applied data as it
    /// is.
    /// </summary>
    public void SetMyGuild(GuildDataModel guildData)
    {
        if (guildData == null)
        {
            currentGuildDataModel = null;
            return;
        }

        currentGuildDataModel = guildData;
        currentGuildItem.ApplyData(-1, currentGuildDataModel);
    }
}

/// <summary>
/// Everything the detail panel shows for one guild, assembled in GetGuildDetailData.
/// </summary>
public class GuildBrowserDetailData
{
    public GameServerGuildInfo gameServerGuildInfo;
    public GuildInfoMetadata metadata;
    public GuildFounderSocialViewData socialViewData;
    public UserGuildJoinRequestStatus joinRequestStatus;
    public string guildId;
    public string guildLeader;
    public string guildName;
    public string guildAddress;
    public int guildRank;
    public int guildLevel;
    public int guildCurrentMember;
    public int guildMaxMember;
    public double guildSharePrice;
    /// <summary>
    /// Comes from the same single-share quote as guildSharePrice.
    /// </summary>
    public long guildSharePriceIndex;
    public double guildSlotPrice;
    public int guildRole = 0;
    public double guildMasterEarnings;
    /// <summary>
    /// Whatever is left after the fraction owners' and the master's shares, taking both as
    /// fractions of 1. For example, 0.5 and 0.1 leave 1 - 0.6 = 0.4.
    /// </summary>
    public double guildSeatOwnerEarnings;
    public double guildFractionOwnersEarnings;
    /// <summary>
    /// Total shares of the guild as returned by SdkGuildHelper.GetTotalSharesOfGuild.
    /// </summary>
    public double totalFractionSold;
}
