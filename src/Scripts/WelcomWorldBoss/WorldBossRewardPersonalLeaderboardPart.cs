/*
 * Feeds player rankings to a scroll view and acts as that view's data source. ApplyData stores the
 * rows and the user's own rank, then fills the separate my-position row or falls back to default
 * user info. It then refreshes the view, which reads rows back through GetDataCount and GetDataAt.
 */
using Cysharp.Threading.Tasks;
using Briterix.AwesomeList;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WorldBossRewardPersonalLeaderboardPart : WorldBossPersonalLeaderboardPart
{
    private List<WorldBossPersonalLeaderboardRankData> dataShouldShow = new List<WorldBossPersonalLeaderboardRankData>();

    public async void ApplyData(List<WorldBossPersonalLeaderboardRankData> dataShouldShow, WorldBossPersonalLeaderboardRankData userRank)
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
        if (userRank != null)
        {
            currentUserRank = userRank.rank;
            SetMyPositionRanking(new WorldBossPersonalLeadboardDataModel
            {
                isEmptyModel = false,
                currentUserRank = currentUserRank,
                model = CreateItemModel(userRank)
            });
        }
        else
        {
            // With no rank supplied, the own row is shown and the rank stays -1 unless
            // ShowDefaultUserInfo changes it.
            ShowMyPosition(true);
            currentUserRank = -1;
            await ShowDefaultUserInfo();
        }

        // Runs on both paths. An unranked user (-1) or one ranked beyond 100 forces the own row
        // and an extra trailing slot.
        willShowMyPosition = currentUserRank == -1 || currentUserRank > 100;
        scrollView.RefreshView();
    }

    public override WorldBossPersonalLeadboardDataModel GetDataAt(int index)
    {
        if (index >= dataShouldShow.Count)
        {
            return new WorldBossPersonalLeadboardDataModel
            {
                isEmptyModel = true,
                model = null
            };
        }

        int visualCurrentUserRankIndex = currentUserRank - 1;
        if (willShowMyPosition)
        {
            ShowMyPosition(true);
        }
        else
        {
            // Otherwise the own row shows only while the user's entry is off screen and the rank
            // is not 0. For example, rank 7 with 5 rows checks item (7-1)%5 = 1.
            ShowMyPosition(!scrollView.CheckItemVisible(visualCurrentUserRankIndex % dataShouldShow.Count) && currentUserRank != 0);
        }

        return new WorldBossPersonalLeadboardDataModel
        {
            isEmptyModel = false,
            currentUserRank = currentUserRank,
            model = CreateItemModel(dataShouldShow[index])
        };
    }

    public override int GetDataCount()
    {
        return dataShouldShow.Count + (willShowMyPosition || isShowMyPosition ? 1 : 0);
    }
}
