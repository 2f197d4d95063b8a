/*
 * Shows the guild window, which holds four panels: a guild browser, a user profile, the office and
 * the history. It picks one of two tab sets, and only a player who is in a guild and not banned
 * gets inGuildTabs. The window is the datasource for all four panels and builds their models from
 * SdkGuildHelper and APIManager calls. An OnUpdateGuild event runs Refresh, which fetches the
 * player and guild data again, rebuilds the tabs and shows the current tab again. The Office and
 * History tabs first check whether the player was kicked, and if so show a notice whose callback
 * reloads the data and moves to the Profile panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using Doozy.Runtime.Signals;
using Mirai;
using Mirai.Exceptions;
using static Mirai.GuildTech;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Membership state for the window, set by OnSetProperties callers, Refresh and
/// DoShowKickedGuildUI, plus fixed header bar settings applied in the constructor.
/// </summary>
[Serializable]
public class GuildWindowProperties : BaseMenuWindowProperties
{
    /// <summary>
    /// Used together with isBanned to choose the tab set: isInGuild true and isBanned false selects
    /// inGuildTabs, and any other pair selects notInGuildTabs.
    /// </summary>
    public bool isInGuild;
    public bool isBanned;
    /// <summary>
    /// True when SdkGuildHelper.GetSellSlotData returned a non-null result; read by panels through
    /// HasSeatOnSale.
    /// </summary>
    public bool hasSeatOnSale;

    public GuildWindowProperties()
    {
        HeaderBarWindowName = "Guild";
        ShouldHeaderBarShowCurrencyButtons = true;
        ShouldHeaderBarShowOptionButtons = true;
        ShouldHeaderBarShowWindowName = true;
        ShouldHeaderBarShowButtonBack = true;
        // Back does not close the window directly; it posts an OpenWindow event for the main menu
        // window.
        OnBackAction = OnClickBack;
    }

    private void OnClickBack()
    {
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow,
            new OpenWindowEventData(UINameType.MainMenuWindow));
    }
}

public class GuildWindow : BaseMainMenuWindow<GuildWindowProperties>, IGuildDatasource
{
    /// <summary>
    /// Values are the integer tab indexes that tabBar.onSelectTab passes in. Undefined (-1) means
    /// no panel has been chosen yet.
    /// </summary>
    private enum TabName
    {
        Undefined = -1,
        Leaderboard = 0,
        Profile = 1,
        Office = 2,
        History = 3,
    }

    /// <summary>
    /// Last tab handled by OnTabSelect, which ignores a repeat of the same value; setting it back
    /// to Undefined forces the next OnTabSelect call to show its panel again.
    /// </summary>
    private TabName selectingTab = TabName.Undefined;
    [SerializeField] private TabBar tabBar;
    [SerializeField] private BaseTabBarItemData[] notInGuildTabs;
    [SerializeField] private BaseTabBarItemData[] inGuildTabs;
    [SerializeField] private GuildBrowser guildBrowser;
    [SerializeField] private GuildUserProfile guildUserProfile;
    [SerializeField] private GuildOffice guildOffice;
    [SerializeField] private GuildHistory guildHistory;

    /// <summary>
    /// Each panel gets this window as its datasource, so all the guild data the panels use comes
    /// from the public methods below.
    /// </summary>
    protected override void Awake()
    {
        guildHistory.Datasource = this;
        guildOffice.Datasource = this;
        guildUserProfile.Datasource = this;
        guildBrowser.Datasource = this;
        base.Awake();
    }

    protected override void OnSetProperties(GuildWindowProperties props)
    {
        tabBar.InitializeTabs(props.isInGuild && !props.isBanned ? inGuildTabs : notInGuildTabs);
        // Only the first time, while no tab has been handled, is tab 0 (Leaderboard) chosen. Later
        // property sets rebuild the tabs but leave the current panel as it is.
        if (selectingTab == TabName.Undefined)
        {
            tabBar.SelectTab(0, false);
            OnTabSelect(0);
        }
    }

    protected override void AddListeners()
    {
        base.AddListeners();
        tabBar.onSelectTab.AddListener(OnTabSelect);
        APIEventManager.Dispatcher.RegisterListener(EventID.OnUpdateGuild, OnUpdateGuild);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        tabBar.onSelectTab.RemoveListener(OnTabSelect);
        APIEventManager.Dispatcher.RemoveListener(EventID.OnUpdateGuild, OnUpdateGuild);
    }

    /// <summary>
    /// Refresh finishes before the toast, so the membership check below sees the fetched data. Only
    /// the buy_slot, create_guild and level_up_guild actions show a toast, and only if the player
    /// is now in a guild; other actions only refresh.
    /// </summary>
    private async void OnUpdateGuild(object obj)
    {
        UpdateGuildEventData data = (UpdateGuildEventData)obj;
        await Refresh();
        switch (data.action)
        {
            case "buy_slot":
            case "create_guild":
            case "level_up_guild":
                if (SdkGuildHelper.HasGuild())
                {
                    ToastNew.Show(data.GetMessage());
                }

                break;
        }
    }

    /// <summary>
    /// Fetches the player info, and also the guild data if the player is in a guild, then rebuilds
    /// the tabs and shows the current panel again. Errors are logged, and the tabs and Properties
    /// stay as they were.
    /// </summary>
    private async Task Refresh()
    {
        try
        {
            this.ShowApiLoadingScreen();
            DataMyInfo myInfo = await APIManager.Data.VmMyInfo.FetchMyInfo();
            bool hasGuild = SdkGuildHelper.HasGuild();
            if (hasGuild)
            {
                await SdkGuildHelper.GetMyGuild().Fetch();
            }

            // The loading screen is hidden before GetSellSlotData, so that last request runs with
            // no loading screen.
            this.HideApiLoadingScreen();

            Properties.isInGuild = hasGuild;
            Properties.isBanned = myInfo.user_guild_profile != null && myInfo.user_guild_profile.is_banned;
            Properties.hasSeatOnSale = await SdkGuildHelper.GetSellSlotData() is not null;

            tabBar.InitializeTabs(Properties.isInGuild && !Properties.isBanned ? inGuildTabs : notInGuildTabs);
            // Clears selectingTab and then selects the saved tab, so OnTabSelect shows its panel
            // again with the new data. If the saved tab was Undefined, OnTabSelect(-1) matches the
            // cleared value and returns, so no panel is shown.
            TabName curTab = selectingTab;
            selectingTab = TabName.Undefined;
            OnTabSelect((int)curTab);
        }
        catch (Exception e)
        {
            this.HideApiLoadingScreen();
            Logger.LogError("Guild window refresh error | " + e.Message);
            Logger.LogException(e);
        }
    }

    /// <summary>
    /// Stores the new index before showing its panel. An index outside 0 to 3 is stored but changes
    /// no panel. This method does not move the tab bar's own selection.
    /// </summary>
    private void OnTabSelect(int tabIndex)
    {
        if (selectingTab == (TabName)tabIndex)
        {
            return;
        }

        selectingTab = (TabName)tabIndex;
        switch (selectingTab)
        {
            case TabName.Leaderboard:
                ShowGuildBrowser();
                break;
            case TabName.Profile:
                ShowGuildUserProfile();
                break;
            case TabName.History:
                ShowGuildHistory();
                break;
            case TabName.Office:
                ShowGuildOffice();
                break;
        }
    }

    /// <summary>
    /// Each Show method shows one panel and hides the other three, so only one panel is visible at
    /// a time.
    /// </summary>
    private void ShowGuildUserProfile()
    {
        guildHistory.Hide();
        guildUserProfile.Show();
        guildBrowser.Hide();
        guildOffice.Hide();
    }

    /// <summary>
    /// selectingTab is already Office here, so if the player was kicked the panels stay as they
    /// were while the stored tab says Office.
    /// </summary>
    private async void ShowGuildOffice()
    {
        if (await CheckAndShowKickedUser())
        {
            return;
        }

        guildHistory.Hide();
        guildUserProfile.Hide();
        guildBrowser.Hide();
        guildOffice.Show();
    }

    /// <summary>
    /// Returns true only when the server reports a guild kick; the notice is then shown with
    /// DoShowKickedGuildUI as its callback. Returns false when there was no kick, and also after
    /// showing the error if the check fails, so callers go on to show their panel.
    /// </summary>
    public async Task<bool> CheckAndShowKickedUser()
    {
        try
        {
            if (await APIManager.Data.VmMyInfo.CheckIfGotGuildKicked())
            {
                this.ShowConfirm("You have been kicked from this guild", "Notice", DoShowKickedGuildUI,
                    true, textConfirm: "Ok", textCancel: "Cancel");
                return true;
            }

            return false;
        }
        catch (Exception e)
        {
            this.ShowException(e);
            return false;
        }
    }

    /// <summary>
    /// Fetches the guild and player info again, replaces Properties with a new instance (the
    /// constructor sets the header defaults again), rebuilds the tabs and selects index 1, the
    /// Profile panel. If Profile is already the stored tab, OnTabSelect does nothing.
    /// </summary>
    private async void DoShowKickedGuildUI()
    {
        try
        {
            this.ShowApiLoadingScreen();
            await SdkGuildHelper.GetMyGuild().Fetch();
            DataMyInfo myInfoData = await APIManager.Data.VmMyInfo.FetchMyInfo();

            Properties = new GuildWindowProperties
            {
                isInGuild = SdkGuildHelper.HasGuild(),
                isBanned = myInfoData.user_guild_profile != null && myInfoData.user_guild_profile.is_banned,
                hasSeatOnSale = await SdkGuildHelper.GetSellSlotData() is not null
            };
            tabBar.InitializeTabs(Properties.isInGuild && !Properties.isBanned ? inGuildTabs : notInGuildTabs);
            OnTabSelect(1);

            this.HideApiLoadingScreen();
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            this.HideApiLoadingScreen();
            this.ShowException(e);
        }
    }

    private async void ShowGuildHistory()
    {
        if (await CheckAndShowKickedUser())
        {
            return;
        }

        guildHistory.Show();
        guildUserProfile.Hide();
        guildBrowser.Hide();
        guildOffice.Hide();
    }

    private void ShowGuildBrowser()
    {
        guildHistory.Hide();
        guildUserProfile.Hide();
        guildBrowser.Show();
        guildOffice.Hide();
    }

    /// <summary>
    /// Uses the guild data already held by GetMyGuild without fetching it again, and sets
    /// selectedGuildIndex to 0. With the default arguments, GetGameServerGuildInfo returns null
    /// instead of throwing when the request fails.
    /// </summary>
    public async Task<GuildDataModel> GetMyGuildData()
    {
        MyGuildData guild = SdkGuildHelper.GetMyGuild().Data;
        GuildInfoMetadata metadata = SdkGuildHelper.GetGuildMetadata(guild);
        GameServerGuildInfo gameServerGuildInfo = await GetGameServerGuildInfo(guild._id);
        return new GuildDataModel
        {
            selectedGuildIndex = 0,
            model = CreateGuildViewDataModel(guild, metadata, gameServerGuildInfo)
        };
    }

    private async Task<GuildViewDataModel> CreateGuildViewDataModel(MyGuildData guild, GuildInfoMetadata metadata,
        GameServerGuildInfo gameServerGuildInfo)
    {
        List<GuildMemberModelData> guildMembers =
            await APIManager.Data.GuildViewModel.GetGuildMember(gameServerGuildInfo.id);
        // Counts members who are not banned and whose role is not GUILD_MASTER. For example, 6
        // members with one master and one banned gives 4.
        int memberCount = guildMembers.Where(member => !member.is_banned && member.role != "GUILD_MASTER").Count();
        string guildLeader = await GetGuildOwnerName(guild);
        return new GuildViewDataModel
        {
            guildRank = metadata.rank,
            guildAddress = guild.address,
            guildId = guild._id,
            guildName = guild.name,
            guildAvatar = metadata.avatar,
            guildLeader = guildLeader,
            guildLevel = metadata.level,
            metadata = metadata,
            guildMember = memberCount,
            guildMaxMember = gameServerGuildInfo.slot,
            slotPrice = guild.slotPrice,
            guildTrophy = gameServerGuildInfo.trophy,
            guildFractionOwnersEarnings = guild.ProfitPercentConfig.SharesOwnerPercent,
            guildMasterEarnings = guild.ProfitPercentConfig.GuildOwnerPercent,
            isCurrentGuild = true
        };
    }

    /// <summary>
    /// Looks up the single leader id and returns the name from the first search result. Any
    /// failure, including an empty result list where data[0] throws, is logged and gives "New
    /// user".
    /// </summary>
    public async Task<string> GetGuildOwnerName(GuildData guild)
    {
        List<string> searchedIds = new List<string> { SdkGuildHelper.GetGuildLeader(guild) };
        try
        {
            List<SearchedUserData> data = await SdkGuildHelper.SearchUserDatas(searchedIds);
            return SdkGuildHelper.GetUserName(data[0]);
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            return "New user";
        }
    }

    /// <summary>
    /// forcedFetch is passed on to SdkGuildHelper. On failure the error is logged and null is
    /// returned, unless throwException is true, in which case the same exception is thrown again.
    /// </summary>
    public async Task<GameServerGuildInfo> GetGameServerGuildInfo(string guildId, bool forcedFetch = false,
        bool throwException = false)
    {
        try
        {
            return await SdkGuildHelper.GetGameServerGuildInfo(guildId, forcedFetch);
        }
        catch (Exception e)
        {
            Logger.LogError("Get server guild info " + guildId + " | " + e.Message);
            Logger.LogException(e);
            if (throwException)
            {
                throw;
            }

            return null;
        }
    }

    /// <summary>
    /// A null or empty guildId means the player's own guild. Members come from the game-server
    /// member list; online status is worked out only when isInThisGuild is true. In that case the
    /// guild's user ids and the online ids are searched together, and the numeric ids of users
    /// whose mirai_id is online are matched against member.user_id.
    /// </summary>
    public async Task<List<GuildMemberViewData>> GetGuildMembers(string guildId, bool isInThisGuild = true)
    {
        try
        {
            if (string.IsNullOrEmpty(guildId))
            {
                guildId = SdkGuildHelper.GetMyGuildId();
            }

            // The game-server info is always fetched again here (forcedFetch true), so the member
            // request uses its current id.
            GameServerGuildInfo gameServerGuild = await SdkGuildHelper.GetGameServerGuildInfo(guildId, true);
            List<GuildMemberModelData> guildMembers =
                await APIManager.Data.GuildViewModel.GetGuildMember(gameServerGuild.id);
            List<GuildTechUser> guildUsers = await SdkGuildHelper.GetUsersOfGuild(guildId);

            List<string> guildUserIds =
                guildUsers.Select(user => user.userId).ToList();
            List<string> combinedUserIds = new List<string>(guildUserIds);
            if (isInThisGuild)
            {
                await SdkGuildHelper.FetchOnlineMembers();
                combinedUserIds.AddRange(SdkGuildHelper.onlineMembers);
            }

            List<SearchedUserData> searchedUserDatas =
                await SdkGuildHelper.SearchUserDatas(combinedUserIds.Distinct());

            // When isInThisGuild is false this list is empty, so every member gets isOnline false.
            List<int> searchedOnlineMemberIds =
                searchedUserDatas.Where(usr => isInThisGuild && SdkGuildHelper.onlineMembers.Contains(usr.mirai_id))
                    .Select(usr => usr.id).ToList();

            return guildMembers.Select(member => new GuildMemberViewData
            {
                id = member.id,
                role = member.role,
                user_id = member.user_id,
                trophy = member.trophy,
                user = member.user,
                is_banned = member.is_banned,
                isOnline = searchedOnlineMemberIds.Contains(member.user_id),
            }).ToList();
        }
        catch (Exception e)
        {
            throw;
        }
    }

    public async Task<GuildOfficeDetailData> GetMyGuildDetailData()
    {
        try
        {
            MyGuildHandle myGuild = SdkGuildHelper.GetMyGuild();
            GameServerGuildInfo gameServerGuildData =
                await SdkGuildHelper.GetGameServerGuildInfo(SdkGuildHelper.GetMyGuildId(), true);
            GuildGameConfigData guildGameConfigData =
                await SdkGuildHelper.GetGuildGameConfigData(SdkGuildHelper.GetMyGuildId());
            DataMyInfo myInfoData = await APIManager.Data.VmMyInfo.FetchMyInfo();

            await myGuild.Fetch();
            await SdkGuildHelper.FetchOnlineMembers();
            GuildInfoMetadata metadata = SdkGuildHelper.GetGuildMetadata(myGuild.Data);
            string guildOwnerName = await GetGuildOwnerName(myGuild.Data);
            List<GuildMemberViewData> guildOnlineMembers =
                (await GetGuildMembers(myGuild.Data._id))
                .Where(member => !member.is_banned)
                .ToList();

            // Donated trophies count as 0 when the player has no guild profile.
            int donate = myInfoData.user_guild_profile != null
                ? myInfoData.user_guild_profile.extra_data.donate.trophy_amount
                : 0;
            double buySlotPrice =
                await SdkGuildHelper.GetGuildBuySlotPrice(myGuild.Data._id, myGuild.Data.slotPrice);
            return new GuildOfficeDetailData
            {
                gameServerGuildInfo = gameServerGuildData,
                verifySocialData = SdkGuildHelper.GetGuildVerifiedSocial(myGuild.Data),
                todayDonatedTrophies = donate,
                currentGuildLevelConfig =
                    guildGameConfigData.level_up_config.Find(config => config.level == gameServerGuildData.level),
                metadata = metadata,
                guildId = myGuild.Data._id,
                buySlotPrice = buySlotPrice,
                defaultGuildPrice = myGuild.Data.slotPrice,
                numberAllowUpdate = myGuild.Data.numberAllowUpdate,
                endAllowUpdateTimestamp = myGuild.Data.endAllowUpdateTimestamp,
                startAllowUpdateTimestamp = myGuild.Data.startAllowUpdateTimestamp,
                guildName = myGuild.Data.name,
                guildMaster = guildOwnerName,
                guildRole = SdkGuildHelper.GetMyRoleInGuild(),
                maxMember = gameServerGuildData.slot,
                guildFractionOwnersEarnings = myGuild.Data.ProfitPercentConfig.SharesOwnerPercent,
                guildMasterEarnings = myGuild.Data.ProfitPercentConfig.GuildOwnerPercent,
                guildSeatOwnerEarnings = 1 - (myGuild.Data.ProfitPercentConfig.SharesOwnerPercent +
                                              myGuild.Data.ProfitPercentConfig.GuildOwnerPercent)
            };
        }
        catch (Exception e)
        {
            throw;
        }
    }

    /// <summary>
    /// Share data is fetched first so the share counts are current. A player with no guild gets a
    /// model with only personal fields and share counts. Otherwise the guild is fetched and
    /// myGuildData is filled, and trophies and joinTime fall back to 0 when there is no guild
    /// profile.
    /// </summary>
    public async Task<GuildUserProfileDetailDataModel> GetUserProfile()
    {
        try
        {
            await SdkGuildHelper.FetchBoughtGuildShares();
            bool hasGuild = SdkGuildHelper.HasGuild();
            DataMyInfo myInfo = await APIManager.Data.VmMyInfo.FetchMyInfo();
            GuildUserProfileDetailDataModel userProfileModel = new GuildUserProfileDetailDataModel
            {
                isInGuild = hasGuild,
                totalShares = await SdkGuildHelper.GetTotalShares(),
                uniqueShares = await SdkGuildHelper.GetUniqueGuildShares(),
                userId = myInfo.mirai_id,
                userName = SdkGuildHelper.GetUserName(myInfo),
                userAvatarUrl = SdkGuildHelper.GetUserAvatarUrl(myInfo),
            };

            if (!hasGuild)
            {
                return userProfileModel;
            }

            MyGuildHandle myGuild = SdkGuildHelper.GetMyGuild();
            await myGuild.Fetch();

            GuildInfoMetadata guildMetaData = SdkGuildHelper.GetGuildMetadata(myGuild.Data);
            GameServerGuildInfo gameServerGuildInfo =
                await SdkGuildHelper.GetGameServerGuildInfo(SdkGuildHelper.GetMyGuildId());

            userProfileModel.myGuildData = new UserProfileMyGuildData
            {
                gameServerGuildInfo = gameServerGuildInfo,
                guildId = myGuild.Data._id,
                guildAvatar = guildMetaData.avatar,
                guildName = myGuild.Data.name,
                guildRole = SdkGuildHelper.GetMyRoleInGuild(),
                currentUserCount = myGuild.Data.UserCount,
                maxUserCount = myGuild.Data.maxMembers,
            };
            userProfileModel.trophies = myInfo.user_guild_profile?.trophy ?? 0;
            userProfileModel.joinTime = myInfo.user_guild_profile?.extra_data.join_time ?? 0L;
            return userProfileModel;
        }
        catch (Exception e)
        {
            throw;
        }
    }
    
    /// <summary>
    /// Both getters read the Properties flags as last set by OnSetProperties, Refresh or
    /// DoShowKickedGuildUI.
    /// </summary>
    public bool IsInGuild()
    {
        return Properties.isInGuild;
    }

    public bool HasSeatOnSale()
    {
        return Properties.hasSeatOnSale;
    }
}
