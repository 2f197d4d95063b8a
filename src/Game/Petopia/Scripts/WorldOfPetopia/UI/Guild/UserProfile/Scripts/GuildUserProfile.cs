/*
 * Drives a guild user-profile panel: Show activates the object and awaits LoadUserProfile, which
 * fetches the profile from Datasource, picks a tab set by guild membership, fills the detail view
 * and reselects the remembered tab. Tab bar selections go through OnTabSelect, which maps the
 * index to a ProfileTabName and opens one of four tab views while hiding the other three. The
 * loaded profile is kept in a field that the tab openers read for user and guild ids, so a load
 * must finish before a tab can be opened. The remaining helpers build share rows from guild
 * records through SdkGuildHelper.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Mirai;
using UnityEngine;
using UnityEngine.Events;

public class GuildUserProfile : MonoBehaviour
{
    /// <summary>
    /// Values match the tab bar indices 0 to 3, in the order ConvertTabIndex maps them.
    /// </summary>
    public enum ProfileTabName
    {
        MyShares = 0,
        UserHistory = 1,
        RentNft = 2,
        LeaseNft = 3
    }

    public IGuildDatasource Datasource { get; set; }

    [SerializeField]
    private TabBar tabBar;
    [SerializeField]
    private BaseTabBarItemData[] notInGuildTabNames;
    [SerializeField]
    private BaseTabBarItemData[] inGuildTabNames;
    [SerializeField]
    private GuildUserProfileDetail userProfileDetail;
    [SerializeField]
    private GuildProfileMySharesTab mySharesTab;
    [SerializeField]
    private UserLeaseNftTab leaseNftTab;
    [SerializeField]
    private UserRentNftTab rentNftTab;
    [SerializeField]
    private GuildUserHistoryTab historyTab;
    
    /// <summary>
    /// Null until the first LoadUserProfile completes; OnTabSelect and the tab openers dereference
    /// it.
    /// </summary>
    private GuildUserProfileDetailDataModel userProfile;
    private bool isReloadMyShareTab = false;
    /// <summary>
    /// Index reselected at the end of every load; starts at 0.
    /// </summary>
    private int currentTab;

    private void Awake()
    {
        tabBar.onSelectTab.AddListener(OnTabSelect);
        // Detail-view callbacks are assigned once here, so they stay bound for the component's
        // lifetime.
        userProfileDetail.onLeaseNft = OnLeaseNft;
        userProfileDetail.onSellSlot = OnSellSLot;
    }
    
    private void OnDestroy()
    {
        tabBar.onSelectTab.RemoveListener(OnTabSelect);
    }

    public async Task Show()
    {
        // Activated before awaiting, so the loading indicator set in LoadUserProfile is visible
        // during the fetch.
        gameObject.SetActive(true);
        await LoadUserProfile();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
    
    void OnLeaseNft()
    {
        GuildLeaseNftPopupProperties properties = new GuildLeaseNftPopupProperties();
        OpenWindowEventData eventData = new OpenWindowEventData(UINameType.GuildLeaseNftPopup, properties);
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, eventData);
    }

    private async void OnSellSLot()
    {
        // Sells a quantity of 1; nothing awaits this handler, so the detail view gets no result
        // back.
        await SdkGuildHelper.SellSLot(1);
    }

    ProfileTabName ConvertTabIndex(int tabIndex, bool isInGuild)
    {
        // Maps by position only, for example 2 to RentNft; any other index, such as 4 or -1,
        // throws NotImplementedException.
        switch (tabIndex)
        {
            case 0:
                return ProfileTabName.MyShares;
            case 1:
                return ProfileTabName.UserHistory;
            case 2:
                return ProfileTabName.RentNft;
            case 3  :
                return ProfileTabName.LeaseNft;
            default:
                throw new NotImplementedException($"not handled case: {tabIndex}");
        }
    }

    void OnTabSelect(int tabIndex)
    {
        // Reached both from the tab bar event and directly from LoadUserProfile.
        ProfileTabName tab = ConvertTabIndex(tabIndex, userProfile.isInGuild);
        switch (tab)
        {
            case ProfileTabName.MyShares:
                OpenMyShareTab();
                break;
            case ProfileTabName.RentNft:
                OpenRentNftTab();
                break;
            case ProfileTabName.LeaseNft:
                OpenLeaseNftTab();
                break;
            case ProfileTabName.UserHistory:
                OpenUserHistoryTab();
                break;
            default:
                return;
        }
    }

    public async Task LoadUserProfile()
    {
        // The loading indicator covers the whole await and is cleared only after the new data is
        // applied.
        userProfileDetail.ShowLoadingObject(true);
        
        var data = await Datasource.GetUserProfile();
        if (data.isInGuild)
        {
            tabBar.InitializeTabs(inGuildTabNames);
        }
        else
        {
            tabBar.InitializeTabs(notInGuildTabNames);
            // Indices 2 and 3 are RentNft and LeaseNft, whose openers read myGuildData.guildId, so
            // a user outside a guild falls back to MyShares.
            if (currentTab == 3 || currentTab == 2) currentTab = 0;
        }
        
        userProfile = data;
        userProfileDetail.SetData(data);
        userProfileDetail.ShowLoadingObject(false);
        
        // The view is opened by the explicit OnTabSelect call below rather than by the tab bar's
        // event.
        tabBar.SelectTab(currentTab, false);
        OnTabSelect(currentTab);
    }

    private async void OpenMyShareTab()
    {
        // Each opener shows one view and hides the other three, so only one tab is visible at a
        // time.
        mySharesTab.Show();
        historyTab.Hide();
        leaseNftTab.Hide();
        rentNftTab.Hide();
    }
    
    private async void OpenUserHistoryTab()
    {
        mySharesTab.Hide(); 
        leaseNftTab.Hide();
        rentNftTab.Hide();
        historyTab.Show();
        historyTab.LoadHistoryData(userProfile.userId);
    }

    private async void OpenLeaseNftTab()
    {
        mySharesTab.Hide();
        historyTab.Hide();
        rentNftTab.Hide();
        leaseNftTab.Show();
        // Needs myGuildData to be non-null, which is why LoadUserProfile keeps non-members off
        // this tab.
        leaseNftTab.LoadLeaseNftData(userProfile.userId, userProfile.myGuildData.guildId);
    }
    
    private async void OpenRentNftTab()
    {
        mySharesTab.Hide();
        historyTab.Hide();
        leaseNftTab.Hide();
        rentNftTab.Show();
        rentNftTab.LoadRentNftData(userProfile.userId, userProfile.myGuildData.guildId);
    }

    private async Task<List<GuildSharesDataModel>> GetMySharesData()
    {
        // The fetch fills SdkGuildHelper.boughtGuildShares, which the loop then reads; records
        // without a guild are skipped and rows are built one at a time.
        await SdkGuildHelper.FetchBoughtGuildShares();
        var shareData = new List<GuildSharesDataModel>();
        foreach (var record in SdkGuildHelper.boughtGuildShares)
        {
            if (record.guild == null) continue;
            shareData.Add(await CreateGuildShareData(record));
        }

        return shareData;
    }
    
    /// <summary>
    /// Describes a single slot: quantity is fixed at 1, the price comes from the buy-slot price
    /// query and the point value is a constant 20.
    /// </summary>
    private async Task<GuildSharesDataModel> CreateMyGuildShareData(GuildData guildData)
    {
        var metadata = SdkGuildHelper.GetGuildMetadata(guildData);
        var guildOwnerName = await GetGuildOwnerName(guildData);
        var sharePrices = await SdkGuildHelper.GetGuildBuySlotPrice(guildData._id, guildData.slotPrice, false);
        return new GuildSharesDataModel
        {
            guildId = guildData._id,
            guildName = guildData.name,
            guildAvatar = metadata.avatar,
            guildLevel = metadata.level,
            guildLeader = guildOwnerName,
            sharesQuantity = 1,
            sharesPrice = sharePrices,
            miraiPoint = 20,
            guildRank = metadata.rank
        };
    }
    
    private async Task<GuildSharesDataModel> CreateGuildShareData(MyShareOfGuildData myShareOfGuildData)
    {
        var guildData = myShareOfGuildData.guild;
        // The owned amount is used for both the price query and the row's share quantity.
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
            miraiPoint = 20,
            guildRank = metadata.rank
        };
    }

    private async Task<string> GetGuildOwnerName(GuildData guild)
    {
        // Looks up only the leader's id; any failure, including an empty result at index 0, yields
        // the placeholder name.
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
    
    private async Task<double> GetMyGuildShareQuantity(string guildId)
    {
        try
        {
            Debug.LogError("Guild ID: " + guildId);
            return await SdkGuildHelper.GetMyBoughtShareOfGuild(guildId);
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            return 0;
        }
    }
}
