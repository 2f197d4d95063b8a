/*
 * Drives the shared leaderboard reward popup for guild world boss results, talking to the popup
 * only through Delegate. OnSetProperties switches the popup to the guild avatar and fills rank,
 * guild icon, guild name, claim label and trophies from the reward model. It then loads the title
 * icon and content prefabs from Resources and shows page 1. Each page change fetches the whole
 * guild leaderboard again and hands one 20-entry slice to the spawned leaderboard part. Claiming
 * plays the delegate's effect and then reports the claim as done.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// bossId selects the leaderboard to fetch, remainRewards fills the claim button label, and
/// rewardModel supplies rank, guild data and trophies.
/// </summary>
public class WorldBossEventGuildLeaderboardRewardPopupProperties : IEventLeaderboardRewardPopupPropertyData
{
    public string Title { get; set; }
    public string Subtitle { get; set; }
    public string TableTitle { get; set; }
    public int bossId;
    public int remainRewards;
    public WorldBossGuildRewardAPIModels.WorldBossGuildRewardModel rewardModel;
}

public class WorldBossEventGuildLeaderboardRewardPopupController : IEventLeaderboardRewardPopupController
{
    const string CONTENT_OBJECT_PATH = "UI/Other/EventWorldBossLeaderboardReward/WorldBossGuildScrollViewHolder";
    const string MODE_ICON_OBJECT_PATH = "UI/Other/EventWorldBossLeaderboardReward/WorldBoss_Mode_Icon";

    public ILeaderboardRewardPopupDelegate Delegate { get; set; }

    /// <summary>
    /// Shown as the page total until the first fetch replaces it with the real count.
    /// </summary>
    int pageCount = 5;
    int currentPage = 1;
    int pageSize = 20;
    List<WorldBossGuildLeaderboardRankData> dataShouldShow = new List<WorldBossGuildLeaderboardRankData>();

    WorldBossRewardGuildLeaderboardPart leaderboardPart;
    WorldBossEventGuildLeaderboardRewardPopupProperties properties;

    WorldBossGuildLeaderboardModel leaderboard;

    public void OnChangePagination(int page)
    {
        currentPage = page;
        ApplyDataAtPage(properties.bossId, currentPage, pageSize);
    }

    public void OnClaimAction()
    {
        this.Delegate.PlayEffectClaim(() =>
        {
            Delegate.OnClaimRewardDone();
        });
    }

    public void OnSetProperties(IEventLeaderboardRewardPopupPropertyData property)
    {
        // An explicit cast, so a property object of another type throws InvalidCastException.
        properties = (WorldBossEventGuildLeaderboardRewardPopupProperties)property;
        Delegate.ActiveCharacterRenderer(false);
        Delegate.ActiveGuildAvatarRenderer(true);

        #region Set information of my guild
        var myGuild = SdkGuildHelper.GetMyGuild();
        var popupModel = properties.rewardModel;
        int rank = popupModel.rank;
        Delegate.SetRankComponent(rank);
        // Icon and name are set only when the player has a guild, but both are read from the
        // reward model's guild data.
        if (myGuild != null && myGuild.Data != null)
        {
            SdkGuildHelper.GetGuildMetadata(myGuild.Data);
            string iconPath = SdkGuildHelper.GetGuildIconPath(popupModel.guild_data.extra_data.guild_symbol);
            Delegate.ApplyGuildAvatar(iconPath);
            Delegate.SetTextCurrentTargetName(popupModel.guild_data.name);
        }
        #endregion

        Delegate.SetPagination(currentPage, pageCount);
        Delegate.ActivePagination(true);
        Delegate.SetClaimButtonText($"Claim ({properties.remainRewards})");
        Delegate.ShowCurrentRewardedItem(null);
        Delegate.ShowTrophiesRewards(true, properties.rewardModel.reward.Trophies);
        // CreateContent must run before leaderboardPart is used below, since it assigns that
        // field.
        CreateIconContent();
        CreateContent();

        leaderboardPart.SetIsInGuild(true);
        currentPage = 1;
        ApplyDataAtPage(properties.bossId, currentPage, pageSize);
    }

    /// <summary>
    /// Async void, so callers do not wait; any failure from the fetch or the apply is shown through
    /// ShowException instead of propagating.
    /// </summary>
    async void ApplyDataAtPage(int bossId, int page = 1, int pageSize = 20)
    {
        try
        {
            currentPage = page;
            await LoadData(bossId, page, pageSize);
            leaderboardPart.ApplyData(dataShouldShow, leaderboard.guildRank);
        }
        catch (System.Exception ex)
        {
            UIPetopiaExtionsion.ShowException(this, ex);
        }
    }

    private async Task LoadData(int bossId, int currentPage, int pageSize = 20)
    {
        try
        {
            var model = await APIManager.Data.WorldBossViewModel.FetchWorldbossGuildLeaderboard(bossId);
            leaderboard = model;

            //Create page control
            pageCount = leaderboard.ranks.Count / pageSize + ((leaderboard.ranks.Count % pageSize) > 0 ? 1 : 0);
            // The page count is the ceiling of ranks / pageSize: 45 ranks give 45 / 20 = 2 plus 1
            // for the remainder, so 3 pages. Pagination is hidden when there are 0 or 1 pages.
            Delegate.ActivePagination(pageCount > 1);
            Delegate.SetPagination(currentPage, pageCount);

            dataShouldShow.Clear();
            // Page p covers indices pageSize * (p - 1) up to pageSize * p - 1. With 45 ranks, page
            // 3 takes indices 40–44 and skips 45–59.
            for (int i = pageSize * (currentPage - 1); i < (pageSize * currentPage); i++)
            {
                if (i < leaderboard.ranks.Count)
                {
                    dataShouldShow.Add(leaderboard.ranks[i]);
                }
            }
        }
        catch (System.Exception ex)
        {
            throw ex;
        }
    }

    public void OnWindowClose()
    {
    }

    #region Creating prefabs
    /// <summary>
    /// Throws when the prefab is missing; the delegate places it as the title icon.
    /// </summary>
    void CreateIconContent()
    {
        var iconContent = UnityEngine.Resources.Load<GameObject>(MODE_ICON_OBJECT_PATH);
        if (iconContent == null)
        {
            throw new System.Exception($"Cannot find prefab for path {MODE_ICON_OBJECT_PATH}");
        }

        Delegate.ReplaceTitleIconObject(iconContent, out _);
    }

    /// <summary>
    /// The delegate spawns the loaded prefab as the popup content. The spawned instance's guild
    /// leaderboard component becomes leaderboardPart.
    /// </summary>
    void CreateContent()
    {
        var content = UnityEngine.Resources.Load<GameObject>(CONTENT_OBJECT_PATH);
        if (content == null)
        {
            throw new System.Exception($"Cannot find prefab for path {CONTENT_OBJECT_PATH}");
        }
        Delegate.ReplaceContentObject(content, out var spawned);
        if (spawned == null)
        {
            throw new System.Exception($"Spawned content object is null");
        }

        leaderboardPart = spawned.GetComponent<WorldBossRewardGuildLeaderboardPart>();
    }
    #endregion
}
