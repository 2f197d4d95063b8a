/*
 * Drives the shared leaderboard reward popup for a player's own world boss results, talking to the
 * popup only through Delegate. OnSetProperties switches the popup to the 3D character renderer and
 * shows the player's hero with its equipped items. It fills rank and the player's name, shows the
 * claim label, reward items and trophies, then loads the title icon and content prefabs from
 * Resources and shows page 1. Each page change fetches the whole personal leaderboard again and
 * hands a 20-entry slice, with the player's own rank, to the spawned leaderboard part. Claiming
 * plays the delegate's effect and then reports the claim as done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// bossId selects the leaderboard, remainRewards fills the claim label, and rewardModel supplies
/// rank, the player's hero and equipment, rewards and trophies.
/// </summary>
public class WorldBossEventPersonalLeaderboardRewardPopupProperties : IEventLeaderboardRewardPopupPropertyData
{
    public string Title { get; set; }
    public string Subtitle { get; set; }
    public string TableTitle { get; set; }
    public int bossId;
    public int remainRewards;
    public WorldBossPersonalRewardAPIModels.WorldBossPersonalRewardModel rewardModel;
}

public class WorldBossEventPersonalLeaderboardRewardPopupController : IEventLeaderboardRewardPopupController
{
    const string CONTENT_OBJECT_PATH = "UI/Other/EventWorldBossLeaderboardReward/WorldBossPersonalScrollViewHolder";
    const string MODE_ICON_OBJECT_PATH = "UI/Other/EventWorldBossLeaderboardReward/WorldBoss_Mode_Icon";

    public ILeaderboardRewardPopupDelegate Delegate { get; set; }

    /// <summary>
    /// Shown as the page total until the first fetch replaces it.
    /// </summary>
    int pageCount = 5;
    int currentPage = 1;
    int pageSize = 20;
    List<WorldBossPersonalLeaderboardRankData> dataShouldShow = new List<WorldBossPersonalLeaderboardRankData>();

    WorldBossRewardPersonalLeaderboardPart leaderboardPart;
    WorldBossEventPersonalLeaderboardRewardPopupProperties properties;

    WorldBossPersonalLeaderboardModel leaderboard;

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
        properties = (WorldBossEventPersonalLeaderboardRewardPopupProperties)property;
        Delegate.ActiveCharacterRenderer(true);
        Delegate.ActiveGuildAvatarRenderer(false);

        #region Renderer my character
        // The hero id and each equipment id pass through Convert.ToInt32 before rendering. Each
        // equipped item keeps its rarity next to its id.
        var heroRank = Convert.ToInt32(properties.rewardModel.user_data.hero.ingame_id);
        List<CharVisualComponent.ShowHeroEquipmentData> ids = new List<CharVisualComponent.ShowHeroEquipmentData>();
        foreach (var equipped in properties.rewardModel.user_data.hero.equipped)
        {
            ids.Add(new CharVisualComponent.ShowHeroEquipmentData { ingame_id = Convert.ToInt32(equipped.equipment.ingame_id), rarity = equipped.equipment.rarity });
        }
        Delegate.RenderCharacter3D(heroRank, ids);
        #endregion

        #region Set my information
        // The rank comes from the reward model, while the displayed name comes from the locally
        // cached player info.
        var userData = APIManager.Data.VmMyInfo.MyInfo;
        var popupModel = properties.rewardModel;
        int rank = popupModel.rank;
        Delegate.SetRankComponent(rank);
        Delegate.SetTextCurrentTargetName(userData.Name);
        #endregion

        Delegate.SetPagination(currentPage, pageCount);
        Delegate.ActivePagination(true);
        Delegate.SetClaimButtonText($"Claim ({properties.remainRewards})");
        // Unlike the guild popup, the reward items are listed here, materialised into a list
        // before being handed to the delegate.
        var rewards = properties.rewardModel.GetRewards().ToList();
        Delegate.ShowCurrentRewardedItem(rewards);
        Delegate.ShowTrophiesRewards(true, properties.rewardModel.reward.trophies);
        CreateIconContent();
        // Must run before leaderboardPart is used below, since it assigns that field.
        CreateContent();

        leaderboardPart.SetIsInGuild(true);
        currentPage = 1;
        ApplyDataAtPage(properties.bossId, currentPage, pageSize);
    }

    /// <summary>
    /// Async void, so callers do not wait; a failed fetch or apply is shown through ShowException.
    /// </summary>
    async void ApplyDataAtPage(int bossId, int page = 1, int pageSize = 20)
    {
        try
        {
            currentPage = page;
            await LoadData(bossId, page, pageSize);
            leaderboardPart.ApplyData(dataShouldShow, leaderboard.userRank);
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
            var model = await APIManager.Data.WorldBossViewModel.FetchPersonalLeaderboard(bossId);
            leaderboard = model;

            //Create page control
            pageCount = leaderboard.ranks.Count / pageSize + ((leaderboard.ranks.Count % pageSize) > 0 ? 1 : 0);
            // The page count is the ceiling of ranks / pageSize, so 41 ranks give 2 + 1 = 3 pages.
            // The page control is hidden when there is at most one page.
            Delegate.ActivePagination(pageCount > 1);
            Delegate.SetPagination(currentPage, pageCount);

            dataShouldShow.Clear();
            // Collects the slice for the requested page and skips indices past the end. With 41
            // ranks, page 3 holds only index 40.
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
    /// Throws when the icon prefab is missing from Resources.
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
    /// Spawns the personal content prefab through the delegate and keeps its leaderboard component
    /// for ApplyDataAtPage.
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

        leaderboardPart = spawned.GetComponent<WorldBossRewardPersonalLeaderboardPart>();
    }
    #endregion
}
