/*
 * Shows a guild boss leaderboard with join reward icons, a pinned row for the viewing user and a
 * scrolling list of all ranked users. OnPropertiesSet drives it: it fills the reward slots, takes
 * the leaderboard from the properties and finds the viewer's row by userId. It then resizes the
 * list to match whether that row is shown and reloads the list. The window itself is the list's
 * datasource, so GetDataAt and GetDataCount read the leaderboard field set in that step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Controller;
using CombatSystem.Content;
using CombatSystem.Core;
using Cysharp.Threading.Tasks;
using deVoid.UIFramework;
using TMPro;
using UnityEngine;

[Serializable]
public class GuildBossRankingRewardWindowProperties : WindowProperties
{
    public int guildBossId;
    public int userId;
    
    public IEnumerable<RankingRewardItemModel> joinReward;
    public List<GuildBossRankingItemModel> bossRankUsers;
}

public class GuildBossRankingRewardWindow : AWindowController<GuildBossRankingRewardWindowProperties>, IGuildBossRankingBrowserDatasource
{
    [SerializeField] private TMP_Text txtTotalTrophy;
    [SerializeField] private GuildBossRankingItem currentUserRank;
    [SerializeField] private ChapterRewardItem[] rankingRewardItems;
    [SerializeField] private GuildBossRankingScrollView rankingScrollView;

    private List<GuildBossRankingItemModel> leaderboard;
    private GuildBossRankingItemModel bossRankCurrentUser;
    
    [SerializeField] private RectTransform rankingScrollViewRectTransform;
    [SerializeField] private float notRankedBrowserHeight = 161f;
    /// <summary>
    /// Holds the list size from before any resizing, so each properties set starts from the same
    /// base instead of adding the extra height again.
    /// </summary>
    private Vector2? defaultBrowserSize = null;
    
    private IRarityService rarityService => ServiceManager.Instance.GetService<IRarityService>();
    
    protected override void Awake()
    {
        rankingScrollView.Datasource = this;
        // Datasource is set before base Awake runs, and the base list size is recorded only if no
        // earlier call has done so.
        if (!defaultBrowserSize.HasValue)
        {
            defaultBrowserSize = rankingScrollViewRectTransform.sizeDelta;
        }
        base.Awake();
    }

    protected override async void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        txtTotalTrophy.text = "";
        SetJoinReward(Properties.joinReward);
        leaderboard = Properties.bossRankUsers;
        bossRankCurrentUser = GetCurrentUserRankData();
        if (!defaultBrowserSize.HasValue)
        {
            defaultBrowserSize = rankingScrollViewRectTransform.sizeDelta;
        }

        if (bossRankCurrentUser != null)
        {
            currentUserRank.SetData(bossRankCurrentUser);
            currentUserRank.gameObject.SetActive(true);
            rankingScrollViewRectTransform.sizeDelta = defaultBrowserSize.Value;
        }
        else
        {
            currentUserRank.gameObject.SetActive(false);
            // With no pinned row, the list grows by notRankedBrowserHeight to take its space; for
            // example, a base height of 600 becomes 761 with the default 161.
            rankingScrollViewRectTransform.sizeDelta = defaultBrowserSize.Value + new Vector2(0, notRankedBrowserHeight);
        }
        ReloadRankingBoard();
    }

    private GuildBossRankingItemModel GetCurrentUserRankData()
    {
        // Returns the first row whose userId matches the viewer, or null when the viewer is not on
        // the board.
        foreach (var model in leaderboard)
        {
            if (model.userId == Properties.userId)
            {
                return model;
            }
        }

        return null;
    }

    private void SetJoinReward(IEnumerable<RankingRewardItemModel> joinReward)
    {
        // An empty reward list hides every reward slot; otherwise slot i is shown and filled from
        // reward i, in order.
        if (joinReward.Count() == 0)
        {
            foreach (var item in rankingRewardItems)
            {
                item.gameObject.SetActive(false);
            }
            return;
        }
        
        List<RankingRewardItemModel> rankingRewards = joinReward.ToList();
        for (int i = 0; i < rankingRewards.Count; i ++)
        {
            rankingRewardItems[i].gameObject.SetActive(true);
            // Item ids arrive as strings and are converted to the numeric ids the content lookups
            // take.
            var itemIconPath = GetItemIconPath(GameItemIDHelper.ConvertFromString(rankingRewards[i].itemId));
            var itemRarityIconPath = GetRarityIconPath(GameItemIDHelper.ConvertFromString(rankingRewards[i].itemId), rankingRewards[i].rarity);
            rankingRewardItems[i].SetData(itemRarityIconPath, itemIconPath, rankingRewards[i].itemCount);
        }
    }
    
    private string GetItemIconPath(int itemId)
    {
        // Each id family is looked up in its own content table; an id of no listed family yields
        // an empty path.
        var path = "";

        if (GameItemIDHelper.IsEquipmentId(itemId))
        {
            var data = ContentManager.Instance.GetEquipmentData(itemId);
            path = data.IconPath;
        }
        else if (GameItemIDHelper.IsGameItemId(itemId) || GameItemIDHelper.IsBoxId(itemId) || 
                 GameItemIDHelper.IsChestId(itemId) || GameItemIDHelper.IsPackageId(itemId))
        {
            var data = ContentManager.Instance.GetGameItem(itemId);
            path = data.IconPath;
        }
        else if (GameItemIDHelper.IsCharacterId(itemId))
        {
            var data = ContentManager.Instance.GetCharacterData(itemId);
            path = data.IconPath;
        }

        return path;
    }

    private string GetRarityIconPath(int itemId, int rarityId)
    {
        // An unknown rarity yields an empty path. Equipment and game items both use the equipment
        // frame, characters use the hero frame, and any other id gets an empty path.
        var rarityData = rarityService.GetRarityData(rarityId);
        if (rarityData == null)
        {
            return "";
        }

        var path = "";
        if (GameItemIDHelper.IsEquipmentId(itemId))
        {
            path = rarityData.EquipIconPath;
        }
        else if (GameItemIDHelper.IsGameItemId(itemId))
        {
            path = rarityData.EquipIconPath;
        }
        else if (GameItemIDHelper.IsCharacterId(itemId))
        {
            path = rarityData.HeroIconPath;
        }
        
        return path;
    }

    private void ReloadRankingBoard()
    {
        RefreshView();
    }

    private async void RefreshView()
    {
        // Waits across frames until the list is both active in the hierarchy and enabled before
        // touching it.
        if (!rankingScrollView.gameObject.activeInHierarchy || !rankingScrollView.enabled)
        {
            await UniTask.WaitUntil(() => rankingScrollView.gameObject.activeInHierarchy && rankingScrollView.enabled);
        }
        
        // Init runs only on the first reload; later reloads reuse the initialized list and just
        // reset its items.
        if (!rankingScrollView.IsInitialized)
        {
            rankingScrollView.Init(); //Only Init() once = don't reload pool profile, reload delegate
        }
        await UniTask.WaitUntil(() => rankingScrollView.Datasource != null); //Wait until delegate set
        rankingScrollView.RefreshView(); //Load New Data
    }
    
    public GuildBossRankingItemModel GetDataAt(int index)
    {
        return this.leaderboard[index];
    }

    public int GetDataCount()
    {
        return this.leaderboard.Count;
    }
}
