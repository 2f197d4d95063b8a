/*
 * Feeds guild rankings to a scroll view and acts as that view's data source. ApplyData stores the
 * rows and the guild's own rank, then refreshes the view, which reads rows back through
 * GetDataCount and GetDataAt. The rank, and the willShowMyPosition flag that ApplyData may set,
 * decide whether GetDataAt shows the separate my-guild row. They also decide whether the count
 * includes an extra trailing slot.
 */
using Cysharp.Threading.Tasks;
using Briterix.AwesomeList;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WorldBossRewardGuildLeaderboardPart : WorldBossGuildLeaderboardPart
{
    public List<WorldBossGuildLeaderboardRankData> dataShouldShow = new List<WorldBossGuildLeaderboardRankData>();

    /// <summary>
    /// Activates the object and makes this the view's data source, then initialises the view only
    /// if it is not already initialised, before any rows are stored.
    /// </summary>
    public async void ApplyData(List<WorldBossGuildLeaderboardRankData> dataShouldShow, WorldBossGuildLeaderboardRankData guildRank)
    {
        if (scrollView.Datasource == null)
        {
            scrollView.Datasource = this;
        }
        gameObject.SetActive(true);
        await UniTask.WaitUntil(() => scrollView.Datasource != null);
        if (!scrollView.IsInitialized)
        {
            scrollView.Init();
        }
        this.dataShouldShow = dataShouldShow;
        if (guildRank != null)
        {
            currentGuildRank = guildRank.rank;
            SetMyGuildRanking(new WorldBossGuildLeadboardDataModel
            {
                isEmptyModel = false,
                currentGuildRank = currentGuildRank,
                model = CreateItemModel(guildRank)
            });
        }
        else
        {
            // A rank of -1 marks an unranked guild. ShowDefaultGuildInfo may replace it, so
            // willShowMyPosition is computed only after that await, and ranks above 100 also keep
            // the extra row.
            currentGuildRank = -1;

            #region check if guild is .not have rank on !current page!, but this guild do have firstone when paging
            var me = await APIManager.Data.VmMyInfo.FetchMyInfo();
            if (me.user_guild_profile != null && me.user_guild_profile.guild != null)
            {
                ShowMyGuildPosition(true);
                await ShowDefaultGuildInfo();
                willShowMyPosition = currentGuildRank == -1 || currentGuildRank > 100;
            }
            else
            {
                ShowMyGuildPosition(false);
                willShowMyPosition = false;
            }
            #endregion
        }

        scrollView.RefreshView();
    }

    public override WorldBossGuildLeadboardDataModel GetDataAt(int index)
    {
        // Indices past the list give an empty model. With 10 rows plus the extra slot, the count
        // is 11 and index 10 lands here. An empty list always lands here, so the modulo below
        // never divides by zero.
        if (index >= dataShouldShow.Count)
        {
            return new WorldBossGuildLeadboardDataModel
            {
                isEmptyModel = true,
                model = null
            };
        }

        int visualCurrentGuildRankIndex = currentGuildRank - 1;
        if (willShowMyPosition)
        {
            ShowMyGuildPosition(true);
        }
        else
        {
            // The my-guild row shows only while the guild's own entry is off screen and the rank
            // is not 0. For example, rank 5 with 3 rows checks item (5-1)%3 = 1.
            ShowMyGuildPosition(!scrollView.CheckItemVisible(visualCurrentGuildRankIndex % dataShouldShow.Count) && currentGuildRank != 0);
        }

        return new WorldBossGuildLeadboardDataModel
        {
            isEmptyModel = false,
            currentGuildRank = currentGuildRank,
            model = CreateItemModel(dataShouldShow[index])
        };
    }

    public override int GetDataCount()
    {
        return dataShouldShow.Count + (willShowMyPosition || isShowMyPosition ? 1 : 0);
    }
}
