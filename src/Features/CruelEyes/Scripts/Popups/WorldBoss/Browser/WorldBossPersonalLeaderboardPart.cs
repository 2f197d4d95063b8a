/*
 * Shows a world boss's personal leaderboard in a scroll view and keeps a separate pinned row for
 * the current user. Show stores the boss id, registers this component as the scroll view's
 * datasource and starts LoadData. LoadData initializes the view, fetches the leaderboard, fills
 * the pinned row from the server's user rank or from the player's profile, then refreshes the
 * view. The view then pulls rows through GetDataCount and GetDataAt, and GetDataAt also switches
 * the pinned row on or off.
 */
using System.Threading.Tasks;
using Com.TheFallenGames.OSA.CustomParams;
using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.DataHelpers;
using Com.TheFallenGames.OSA.Util;
using Cysharp.Threading.Tasks;
using UnityEngine;
using System.Linq;
using CombatSystem.Core;
using UnityEngine.UI;

public class WorldBossPersonalLeaderboardPart : MonoBehaviour, IWorldBossPersonalLeaderBoardDatasource
{
    [SerializeField] protected WorldBossPersonalLeaderboardScrollView scrollView;

    [SerializeField] protected WorldBossPersonalLeaderboardBrowserItem currentUserRankingItem;

    protected WorldBossPersonalLeadboardDataModel currentUserDataModel;

    /// <summary>
    /// When true, the pinned row is always shown. SetIsInGuild sets it, and LoadData overwrites it
    /// once data arrives.
    /// </summary>
    protected bool willShowMyPosition;
    /// <summary>
    /// Mirrors the pinned row's last active state as set through ShowMyPosition.
    /// </summary>
    protected bool isShowMyPosition;
    /// <summary>
    /// The user's 1-based rank from the server, or -1 when the leaderboard has no user rank.
    /// </summary>
    protected int currentUserRank;

    protected WorldBossPersonalLeaderboardModel leaderboard;
    protected int bossId;

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public async void Show(int bossId)
    {
        this.bossId = bossId;

        if (scrollView.Datasource == null)
        {
            scrollView.Datasource = this;
        }

        // LoadData is not awaited, so the panel becomes active before the fetch completes. Errors
        // are only logged inside LoadData.
        LoadData();
        gameObject.SetActive(true);
    }

    public void SetIsInGuild(bool value)
    {
        willShowMyPosition = value;
        ShowMyPosition(value);
    }

    protected virtual async Task LoadData()
    {
        try
        {
            // Show assigns the datasource before calling this, so the wait normally ends at once.
            await UniTask.WaitUntil(() => scrollView.Datasource != null);

            if (!scrollView.IsInitialized)
            {
                scrollView.Init();
            }

            WorldBossPersonalLeaderboardModel data =
                await APIManager.Data.WorldBossViewModel.FetchPersonalLeaderboard(bossId);

            leaderboard = data;

            if (leaderboard.userRank != null)
            {
                currentUserRank = leaderboard.userRank.rank;
                SetMyPositionRanking(GetMyPositionRanking());
            }
            else
            {
                // With no server rank, the pinned row is filled from the player's profile.
                // currentUserRank must be -1 before ShowDefaultUserInfo runs, because it copies
                // that value.
                ShowMyPosition(true);
                currentUserRank = -1;
                await ShowDefaultUserInfo();
            }

            // Rank 150 or no rank gives true, so the pinned row stays visible. Rank 40 gives
            // false, so visibility then follows scrolling in GetDataAt.
            willShowMyPosition = (currentUserRank == -1 || currentUserRank > 100);
            scrollView.RefreshView();
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }
    }

    protected async Task ShowDefaultUserInfo()
    {
        DataMyInfo dataMyInfo = await APIManager.Data.VmMyInfo.FetchMyInfo();

        // A user without a guild gets empty strings here, while CreateItemModel uses null for
        // guildless entries.
        string guildName = dataMyInfo.user_guild_profile == null || dataMyInfo.user_guild_profile.guild == null
            ? ""
            : dataMyInfo.user_guild_profile.guild.name;

        string guildAvatar = dataMyInfo.user_guild_profile == null || dataMyInfo.user_guild_profile.guild == null
            ? ""
            : dataMyInfo.user_guild_profile.guild.guild_symbol;

        SetMyPositionRanking(new WorldBossPersonalLeadboardDataModel
        {
            isEmptyModel = false,
            currentUserRank = currentUserRank,
            model = new WorldBossPersonalLeadboardViewModel
            {
                rank = currentUserRank,
                userName = dataMyInfo.Name,
                bossDamage = 0,
                userAvatarUrl = dataMyInfo.extra_data.avatar_code,
                rankingRewards = null,
                rewardedTrophies = 0,
                guildName = guildName,
                guildAvatarUrl = guildAvatar
            }
        });
    }

    public virtual WorldBossPersonalLeadboardDataModel GetDataAt(int index)
    {
        // GetDataCount can add one slot beyond the ranks, and that last index lands here as an
        // empty model. An empty ranks list returns here before the modulo below, so it never
        // divides by zero.
        if (index >= leaderboard.ranks.Count)
        {
            return new WorldBossPersonalLeadboardDataModel
            {
                isEmptyModel = true,
                model = null
            };
        }

        // Turns the 1-based rank into a list index. The modulo keeps it in range, e.g. rank 25
        // with 20 ranks checks item 4.
        int itemIndex = currentUserRank - 1;
        if (willShowMyPosition)
        {
            ShowMyPosition(true);
        }
        else
        {
            // The pinned row appears only while the user's own list row is off screen, and never
            // for rank 0.
            ShowMyPosition(!scrollView.CheckItemVisible(itemIndex % leaderboard.ranks.Count) && currentUserRank != 0);
        }

        return new WorldBossPersonalLeadboardDataModel()
        {
            isEmptyModel = false,
            currentUserRank = currentUserRank,
            model = CreateItemModel(leaderboard.ranks[index])
        };
    }

    protected WorldBossPersonalLeadboardViewModel CreateItemModel(WorldBossPersonalLeaderboardRankData model)
    {
        string guildName = model.guild == null ? null : model.guild.name;
        string guildAvatar = model.guild == null ? null : model.guild.extra_data.guild_symbol;
        return new WorldBossPersonalLeadboardViewModel
        {
            rank = model.rank,
            userName = model.user.GetName(),
            userAvatarUrl = model.user.GetAvatarUrl(),
            guildName = guildName,
            guildAvatarUrl = guildAvatar,
            bossDamage = model.total_damage,
            rewardedTrophies = model.reward.trophies,
            rankingRewards = model.GetRewards()
        };
    }

    public void ShowMyPosition(bool value)
    {
        isShowMyPosition = value;
        currentUserRankingItem.gameObject.SetActive(value);
    }

    public virtual int GetDataCount()
    {
        int dataCount = leaderboard.ranks.Count;
        // One extra slot is reserved whenever the pinned row is requested or currently shown.
        return dataCount + ((willShowMyPosition || isShowMyPosition) ? 1 : 0);
    }

    protected WorldBossPersonalLeadboardDataModel GetMyPositionRanking()
    {
        return new WorldBossPersonalLeadboardDataModel()
        {
            isEmptyModel = false,
            model = CreateItemModel(leaderboard.userRank)
        };
    }

    public void SetMyPositionRanking(WorldBossPersonalLeadboardDataModel data)
    {
        if (data == null)
        {
            currentUserDataModel = null;
            return;
        }

        currentUserDataModel = data;
        // Index -1 is passed because the pinned row is not part of the scrolled list.
        currentUserRankingItem.ApplyData(-1, currentUserDataModel);
    }
}
