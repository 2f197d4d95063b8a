/*
 * Shows the guild's member list by acting as both datasource and delegate for a member browser
 * scroll view. Show tags each member with whether their id is in the selling-slot list, puts
 * online members first, moves the guild master to the top, then has the scroll view rebuild.
 * GetDataAt turns a stored member into a fresh display model whenever a row needs it. A
 * pull-to-refresh resets paging and raises onRefreshData, and a kick goes through a confirmation
 * popup, the kick API call and that same callback.
 */
using System;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Com.TheFallenGames.OSA.Util.PullToRefresh;
using UnityEngine;

public class GuildOfficeMemberHolder : MonoBehaviour, IGuildMemberBrowserDatasource
    , IGuildMemberBrowserDelegate
{
    [SerializeField] private GuildMemberBrowserScrollView memberBrowserScrollView;
    [SerializeField] private PullToRefreshBehaviour pullToRefreshBehaviour;
    [SerializeField] private GuildOfficeMemberOptionPopup memberOptionPopup;

    private bool isGuildMaster;

    /// <summary>
    /// Page counter for paging: incremented on a load-more pull and reset to 1 on a refresh pull;
    /// pageSize is fixed at 10 within this class.
    /// </summary>
    public int currentPage { get; set; } = 1;
    public int pageSize { get; private set; } = 10;
    public System.Action onRefreshData;

    /// <summary>
    /// Wiring the scroll view here lets RefreshData's wait on Datasource finish once Awake has run.
    /// </summary>
    private void Awake()
    {
        memberBrowserScrollView.Datasource = this;
        memberBrowserScrollView.Delegate = this;
        pullToRefreshBehaviour.OnRefreshWithSign.AddListener(OnPullRefresh);
    }

    private void OnDestroy()
    {
        pullToRefreshBehaviour.OnRefreshWithSign.RemoveListener(OnPullRefresh);
    }

    private void OnPullRefresh(float sign)
    {
        // A negative sign from the pull gesture means load more; any other sign, including zero,
        // means refresh from the first page.
        if (sign < 0)
        {
            // loading more.
            currentPage++;
            LoadMoreRecord();
        }
        else
        {
            currentPage = 1;
            RefreshMembers();
        }
    }

    private void LoadMoreRecord()
    {
    }

    private async void RefreshMembers()
    {
        onRefreshData?.Invoke();
    }

    public async void Show(IEnumerable<GuildMemberViewData> members, List<int> sellingSlotUserIds)
    {
        // Computed once per Show and copied into every model built by GetDataAt, so rows know
        // whether the viewer can manage members.
        isGuildMaster = SdkGuildHelper.IsMasterOfGuild(SdkGuildHelper.GetMyGuildId());
        gameObject.SetActive(true);
        guildMembers = members.Select(member =>
        {
            member.isSellingSlot = sellingSlotUserIds.Contains(member.user_id);
            return member;
        }).ToList();
        // Comparing b to a puts online (true) before offline (false); List.Sort is not stable, so
        // order within each group may change.
        guildMembers.Sort((a, b) => b.isOnline.CompareTo(a.isOnline));
        // Only the first GUILD_MASTER found is moved, and it goes to index 0 even if offline,
        // ahead of all online members.
        for (int i = 0; i < guildMembers.Count; i++)
        {
            if (GetGuildMemberRole(guildMembers[i].role) == SdkGuildHelper.GuildRole.Leader)
            {
                var onlineMember = guildMembers[i];
                guildMembers.RemoveAt(i);
                guildMembers.Insert(0, onlineMember);
                break;
            }
        }

        await RefreshData();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private SdkGuildHelper.GuildRole GetGuildMemberRole(string role)
    {
        if (role == "GUILD_MASTER")
        {
            return SdkGuildHelper.GuildRole.Leader;
        }

        return SdkGuildHelper.GuildRole.Member;
    }

    public async Task RefreshData()
    {
        try
        {
            // The scroll view cannot be rebuilt until it has a datasource to read the count and
            // rows from.
            await UniTask.WaitUntil(() => memberBrowserScrollView.Datasource != null);
            
            memberBrowserScrollView.RefreshView();
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// The index follows the sorted guildMembers order and must be below GetDataCount.
    /// </summary>
    public GuildMemberModel GetDataAt(int index)
    {
        var member = guildMembers[index];
        return new GuildMemberModel()
        {
            userId = member.user_id,
            memberName = SdkGuildHelper.GetUserName(member),
            memberRole = GetGuildMemberRole(member.role),
            memberStatus =
                member.isOnline ? SdkGuildHelper.MemberOnlineStatus.Online
                    : SdkGuildHelper.MemberOnlineStatus.Offline,
            memberTrophies = member.trophy,
            memberAvatarPath = SdkGuildHelper.GetUserAvatarUrl(member),
            isBanned = member.is_banned,
            memberKickInfo = APIManager.Data.GuildViewModel.GetGuildMemberInfo(
                SdkGuildHelper.GetMyGuildId(), member.user_id),
            isGuildMaster = isGuildMaster,
            isSellingSlot = member.isSellingSlot
        };
    }

    public int GetDataCount()
    {
        return guildMembers?.Count ?? 0;
    }

    /// <summary>
    /// Kick flow: OnKickUser opens this confirmation popup, and its callback passes the entered
    /// reason on to RequestKickMember.
    /// </summary>
    private void OnConfirmKickMember(GuildMemberModel guildMemberModel,
        GuildMemberViewData memberViewModelData)
    {
        var kickMemberPopupProperties = new GuildKickMemberPopupProperties()
        {
            userName = guildMemberModel.memberName,
            onConfirmKick = (reason=>
            {
                RequestKickMember(reason, guildMemberModel, memberViewModelData);
            })
        };
        var showEvent =
            new OpenWindowEventData(UINameType.GuildKickMemberConfirmPopup,
                kickMemberPopupProperties, isPopup: true);
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, showEvent);
    }

    private async void RequestKickMember(string reason, GuildMemberModel guildMemberModel,
        GuildMemberViewData memberViewModelData)
    {
        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this);
            var guildId = SdkGuildHelper.GetMyGuildId();
            await APIManager.Data.GuildViewModel.PostKickMember(guildId,
                memberViewModelData.user_id, reason);
            await UniTask.Delay(200);
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            ToastNew.Show(guildMemberModel.memberName + " has been kicked", 1.5f);
            RefreshMembers();
        }
        catch (Exception ex)
        {
            // The loading screen is hidden on failure too, so an error does not leave it covering
            // the UI.
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            UIPetopiaExtionsion.ShowException(this, ex);
        }
    }

    /// <summary>
    /// The index refers to the same sorted list that GetDataAt reads, so it picks the member shown
    /// in that row.
    /// </summary>
    public void OnKickUser(int index, GuildMemberModel item)
    {
        OnConfirmKickMember(item, guildMembers[index]);
    }
    
    /// <summary>
    /// Replaced with a new sorted list on each Show.
    /// </summary>
    private List<GuildMemberViewData> guildMembers = new();
}

public class GuildMemberJoinRequestViewData
{
    public int userId;
    public string name;
    public string avatarpath;
    public long createDate;
}
