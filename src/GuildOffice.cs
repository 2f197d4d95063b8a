/*
 * Runs the guild office panel, which shows guild detail, a member count, a chat button, and tabs
 * for members and join requests. OpenOffice is the main entry: Show calls it, and so do the
 * trophy-claim and level-up callbacks. It sizes the content area by role, reloads detail through
 * RefreshPageData, and selects the member tab on the first open. The tab, refresh, trophy,
 * level-up and chat handlers first ask Datasource whether the user was kicked and stop if so.
 * Member lists reach the member holder together with sellingSlotUserIds, the ids of members whose
 * sell slots were found.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Mirai;
using static Mirai.GuildTech;
using System.Threading.Tasks;
using Newtonsoft.Json;

public class GuildOffice : MonoBehaviour
{
    public enum OfficeTabName
    {
        Member,
        JoinRequest
    }

    /// <summary>
    /// Assigned from outside; the handlers and data loads below read through it.
    /// </summary>
    public IGuildDatasource Datasource { get; set; }

    [SerializeField]
    private string textMemberCountFormat = "{0}/{1} Members";

    [SerializeField]
    private StaticTabBar tabBar;

    [SerializeField]
    private RectTransform contentHolder;

    [SerializeField]
    private GuildOfficeDetail guildOfficeDetail;

    [SerializeField]
    private GuildOfficeMemberHolder guildOfficeMemberHolder;

    [SerializeField]
    private JoinRequestHolder guildJoinRequestHolder;

    [SerializeField]
    private TMP_Text textMemberCount;

    [SerializeField]
    private Button buttonChat;

    private List<GuildMemberViewData> guildMembers;
    /// <summary>
    /// Ids of users who appear in the guild's sell slots, rebuilt by OpenMemberTab and
    /// OnGuildMemberRefresh.
    /// </summary>
    private List<int> sellingSlotUserIds = new List<int>();
    private GuildOfficeDetailData currentGuildData;
    /// <summary>
    /// -1 means no tab has been chosen yet; OpenOffice checks for it to select the member tab only
    /// once.
    /// </summary>
    private int currentSelectedTab = -1;
    /// <summary>
    /// Captured in Awake; OpenOffice reads .Value, so Awake must have run before it.
    /// </summary>
    private Vector2? defaultContentSize;

    [SerializeField]
    private float userContentSizeBonus = 66;

    private void Awake()
    {
        // default content holder size
        defaultContentSize = contentHolder.sizeDelta;

        tabBar.onSelectTab.AddListener(OnTabSelect);
        guildOfficeDetail.onClaimTrophySuccess = OnClaimTrophySuccess;
        guildOfficeDetail.onLevelUpSuccess = OnLevelUpGuildSuccess;
        buttonChat.onClick.AddListener(OnChatClicked);
        guildOfficeMemberHolder.onRefreshData = OnGuildMemberRefresh;
    }

    private void OnDestroy()
    {
        tabBar.onSelectTab.RemoveListener(OnTabSelect);
        buttonChat.onClick.RemoveListener(OnChatClicked);
    }

    /// <summary>
    /// Index 1 maps to JoinRequest; every other index, including the initial -1, maps to Member.
    /// </summary>
    private OfficeTabName ConvertTabIndex(int index)
    {
        return index switch
        {
            1 => OfficeTabName.JoinRequest,
            _ => OfficeTabName.Member
        };
    }

    private async void OnTabSelect(int tabIndex)
    {
        if(await Datasource.CheckAndShowKickedUser())
        {
            return;
        }

        // Reselecting the current tab does nothing; the stored index changes only after the kicked
        // check passes.
        if(currentSelectedTab == tabIndex)
        {
            return;
        }

        currentSelectedTab = tabIndex;

        switch (ConvertTabIndex(tabIndex))
        {
            case OfficeTabName.Member:
                {
                    // Hides the other holder before showing this one so only one list is visible.
                    guildJoinRequestHolder.Hide();
                    OpenMemberTab();
                    break;
                }
            case OfficeTabName.JoinRequest:
                {
                    guildOfficeMemberHolder.Hide();
                    OpenJoinRequestTab();
                    break;
                }
        }
    }

    private void OpenJoinRequestTab()
    {
        guildJoinRequestHolder.Show();
    }

    /// <summary>
    /// Callback from the member holder; it refreshes the header data, then reloads members and
    /// sell-slot users.
    /// </summary>
    private async void OnGuildMemberRefresh()
    {
        if(await Datasource.CheckAndShowKickedUser())
        {
            return;
        }

        try
        {
            await RefreshPageData();
            currentGuildData = await Datasource.GetMyGuildDetailData();
            string guildId = SdkGuildHelper.GetMyGuildId();
            // Kept in a local, so the guildMembers field is not updated by this path.
            List<GuildMemberViewData> guildMember = await Datasource.GetGuildMembers(guildId, true);
            List<SellSlotData> sellSlotDatas = await SdkGuildHelper.GetGuildSellSlots(guildId);
            // Sell slots hold user strings; the search turns them into the integer ids the member
            // holder expects.
            List<string> slotUserIds = sellSlotDatas.Select(slot => slot.user).ToList();
            List<SearchedUserData> searchedUserDatas = await SdkGuildHelper.SearchUserDatas(slotUserIds, false);
            sellingSlotUserIds = searchedUserDatas.Select(usr => usr.id).ToList();
            // The awaits above let the user switch tabs, so the list is shown only if the member
            // tab is still current.
            if (ConvertTabIndex(currentSelectedTab) == OfficeTabName.Member)
            {
                guildOfficeMemberHolder.Show(guildMember, sellingSlotUserIds);
            }
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, null);
            // RefreshPageData turns the loading indicator off only on success, so the catch does
            // it here.
            guildOfficeDetail.ShowLoadingObject(false);
        }
    }

    private async void OnClaimTrophySuccess()
    {
        if (await Datasource.CheckAndShowKickedUser())
        {
            return;
        }
        OpenOffice();
    }

    private async void OnLevelUpGuildSuccess()
    {
        if (await Datasource.CheckAndShowKickedUser())
        {
            return;
        }
        OpenOffice();
        // Tags the guild update event with the level-up reason so listeners know what changed.
        UpdateGuildEventData updateGuildEventData = new UpdateGuildEventData("level_up_guild");
        APIEventManager.Dispatcher.PostEvent(EventID.OnUpdateGuild, updateGuildEventData);
    }

    private async void OnChatClicked()
    {
        if (await Datasource.CheckAndShowKickedUser())
        {
            return;
        }

        try
        {
            // Needs the metadata and game-server info loaded by RefreshPageData; until then the
            // button does nothing.
            if(currentGuildData == null || currentGuildData.metadata == null || currentGuildData.gameServerGuildInfo == null)
            {
                return;
            }
            if (!SdkGuildHelper.IsAuthenticated() || !SdkGuildHelper.HasGuild())
            {
                return;
            }
            MyGuildHandle guild = SdkGuildHelper.GetMyGuild();
            // Fetches the guild and its online members before the chat window opens, so the window
            // starts with current data.
            await guild.Fetch();
            await SdkGuildHelper.FetchOnlineMembers();

            GuildChatWindowProperties guildChatWindowProperties = new GuildChatWindowProperties()
            {
                guildId = ((GuildData)guild.Data)._id,
                guildAvatarPath = currentGuildData.metadata.avatar,
                guildLevel = currentGuildData.gameServerGuildInfo.level,
            };
            OpenWindowEventData eventData = new OpenWindowEventData(UINameType.GuildChatWindow, guildChatWindowProperties, false, false);
            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, eventData);
        }
        catch (Exception ex)
        {
            UIPetopiaExtionsion.ShowException(this, ex, null, false, "", "Notice");
        }
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
        // Hidden here, but OpenOffice shows it again before its first await, so it stays hidden
        // only if OpenOffice throws early.
        buttonChat.gameObject.SetActive(false);
        OpenOffice();
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Turns the loading indicator on, pushes the member list and guild detail into the detail
    /// view, then writes the count. For example, 10 entries with 1 GUILD_MASTER and 2 banned give
    /// 7, shown as "7/30 Members" when maxMember is 30.
    /// </summary>
    private async Task RefreshPageData()
    {
        guildOfficeDetail.ShowLoadingObject(true);
        string guildId = SdkGuildHelper.GetMyGuildId();
        List<GuildMemberViewData> guildMembers = await Datasource.GetGuildMembers(guildId, true);
        guildOfficeDetail.SetMemberData(guildMembers);
        currentGuildData = await Datasource.GetMyGuildDetailData();
        // A second member fetch, used only for the count.
        var res = await APIManager.Data.GuildViewModel.GetGuildMember(guildId, isOfficePage: true);
        int memberCount = res.Where(member => member.is_banned == false && member.role != "GUILD_MASTER").Count();
        guildOfficeDetail.SetData(currentGuildData);
        guildOfficeDetail.ShowLoadingObject(false);
        textMemberCount.text = string.Format(textMemberCountFormat, memberCount, currentGuildData.maxMember);
    }

    public async void OpenOffice()
    {
        try
        {
            // The tabs are initialized on the first open only.
            if (!tabBar.IsInitialized)
            {
                tabBar.InitializeTabs();
            }

            string guildId = SdkGuildHelper.GetMyGuildId();
            bool isGuildMaster = SdkGuildHelper.IsMasterOfGuild(guildId);
            // Only the guild master sees tabs; other members get the taller content area instead.
            tabBar.gameObject.SetActive(isGuildMaster);
            buttonChat.gameObject.SetActive(true);
            if (isGuildMaster)
            {
                contentHolder.sizeDelta = defaultContentSize.Value;
            }
            else
            {
                contentHolder.sizeDelta = defaultContentSize.Value + new Vector2(0, userContentSizeBonus);
            }
            await RefreshPageData();

            // Make sure current tab is select member
            if (currentSelectedTab == -1)
            {
                tabBar.SelectTab(0, false);
                // OnTabSelect is async void and not awaited, so the join-request reload below can
                // overlap with the member-tab load.
                OnTabSelect(0);
            }

            if (isGuildMaster)
            {
                // Join requests are loaded only for the guild master, who is the only one who can
                // see that tab.
                await guildJoinRequestHolder.ReloadRequestData();
            }
        } 
        catch (Exception ex)
        {
            Logger.LogError("Load current guild data | " + ex.Message);
            Logger.LogException(ex, null);
            guildOfficeDetail.ShowLoadingObject(false);
        }
    }

    /// <summary>
    /// Loads sell-slot users before members; errors are only logged, leaving the previous list in
    /// place.
    /// </summary>
    private async void OpenMemberTab()
    {
        try
        {
            string guildId = SdkGuildHelper.GetMyGuildId();
            List<SellSlotData> sellSlotDatas = await SdkGuildHelper.GetGuildSellSlots(guildId);
            List<string> slotUserIds = sellSlotDatas.Select(slot => slot.user).ToList();
            List<SearchedUserData> searchedUserDatas = await SdkGuildHelper.SearchUserDatas(slotUserIds, false);
            sellingSlotUserIds = searchedUserDatas.Select(usr => usr.id).ToList();
            guildMembers = await Datasource.GetGuildMembers(guildId, true);
            if (ConvertTabIndex(currentSelectedTab) == OfficeTabName.Member)
            {
                guildOfficeMemberHolder.Show(guildMembers, sellingSlotUserIds);
            }
        }
        catch(Exception ex)
        {
            Debug.LogError(ex);
        }
    }
}
