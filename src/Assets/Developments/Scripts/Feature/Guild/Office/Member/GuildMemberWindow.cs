/*
 * Shows a guild's members in a recycled scroll list and acts as that list's datasource. When
 * properties arrive, it takes the supplied member list and orders it in place: online members
 * first, then the first guild master moved to the top. It then refreshes the list. Each bind
 * converts the stored view data for the requested index into a new GuildMemberModel.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using deVoid.UIFramework;
using UnityEngine;

[Serializable]
public class GuildMemberWindowProperties : WindowProperties
{
    public string guildId;
    public string guildOwner;
    public List<GuildMemberViewData> initGuildMember;
}

public class GuildMemberWindow : AWindowController<GuildMemberWindowProperties>, IGuildMemberBrowserDatasource
{
    [SerializeField] private GuildMemberBrowserScrollView guildMemberBrowserScrollView;
    private List<GuildMemberViewData> guildMembers;
    private int currentPage = 0;
    protected override async void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        guildMembers = Properties.initGuildMember;
        // Comparing b to a sorts the bool in descending order, so online (true) entries come
        // before offline ones. List.Sort is not stable, so the order within each group is not
        // preserved.
        guildMembers.Sort((a, b) => b.isOnline.CompareTo(a.isOnline));
        for (var i = 0; i < guildMembers.Count; i++)
        {
            if (GetGuildMemberRole(guildMembers[i].role) == SdkGuildHelper.GuildRole.Leader)
            {
                var firstMember = guildMembers[i];
                guildMembers.RemoveAt(i);
                guildMembers.Insert(0, firstMember);
                break;
            }
        }
        await RefreshData();
    }

    private SdkGuildHelper.GuildRole GetGuildMemberRole(string role)
    {
        if (role == "GUILD_MASTER")
        {
            return SdkGuildHelper.GuildRole.Leader;
        }

        return SdkGuildHelper.GuildRole.Member;
    }

    protected override void Awake()
    {
        base.Awake();
        // RefreshData waits for this assignment before resetting the list.
        guildMemberBrowserScrollView.Datasource = this;
    }

    public GuildMemberModel GetDataAt(int index)
    {
        var member = guildMembers[index];
        // Fields not set here, such as isBanned, isSellingSlot, isGuildMaster and memberKickInfo,
        // keep their C# defaults.
        return new GuildMemberModel
        {
            userId = member.user_id,
            memberName = SdkGuildHelper.GetUserName(member),
            memberAvatarPath = SdkGuildHelper.GetUserAvatarUrl(member),
            memberRole = GetMemberRole(member.role),
            memberTrophies = member.trophy,
            memberStatus = member.isOnline ? SdkGuildHelper.MemberOnlineStatus.Online : SdkGuildHelper.MemberOnlineStatus.Offline
        };
    }

    private SdkGuildHelper.GuildRole GetMemberRole(string role)
    {
        // Any other string, including null, maps to Member.
        if (role == "GUILD_MASTER")
        {
            return SdkGuildHelper.GuildRole.Leader;
        }

        return SdkGuildHelper.GuildRole.Member;
    }

    public int GetDataCount()
    {
        // Returns zero until properties have supplied a list.
        return guildMembers?.Count ?? 0;
    }
    
    public async Task RefreshData()
    {
        try
        {
            await UniTask.WaitUntil(() => guildMemberBrowserScrollView.Datasource != null);
            guildMemberBrowserScrollView.RefreshView();
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.ShowException(this, e);
        }
    }
}
