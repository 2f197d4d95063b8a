/*
 * Scrolling leaderboard of Rank rows with a separate pinned row for the player. SetData stores the
 * list and fills the pinned row. The list reaches the scroller only when the base class runs
 * LoadData, which copies the stored list into ListData and reloads.
 */
using Cysharp.Threading.Tasks;
using EnhancedUI.EnhancedScroller;
using System;
using System.Collections.Generic;

public class EventLeaderboardPart : ScrollRowBasePanel<Rank, ItemUIEventRow>
{

    private List<Rank> _listData;

    public ItemUIEventRow playerRank;

    public List<RankingReward> rankingRewards { get { return APIManager.Data.EventViewModel.LeaderboardModel.rewards; } }

    BaseEventViewModel racingEventViewModel { get { return APIManager.Data.EventViewModel; } }

    public void SetData(List<Rank> listData)
    {
        _listData = listData;
        var userId = APIManager.Data.VmMyInfo.MyInfo.id;
        var isPlayerInRank = racingEventViewModel.dicRankByUserId.ContainsKey(userId);
        if (isPlayerInRank)
        {
            var rank = racingEventViewModel.dicRankByUserId[userId];
            playerRank.LoadData(rank);
        }
        else
        {
            // Players missing from dicRankByUserId get a placeholder row showing their own name
            // and hero.
            playerRank.eventRank.SetEmptyRank();
        }
    }

    /// <summary>
    /// Takes a recycled cell view from the scroller and loads the Rank at dataIndex into it.
    /// </summary>
    public override EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {

        EnhancedScrollerCellView prefab = scroller.GetCellView(this.prefabCellView);
        var itemUI = prefab.GetComponent<ItemUIEventRow>();
        var itemData = ListData[dataIndex];

        itemUI.LoadData(itemData);
        prefab.gameObject.SetActive(true);
        return prefab;
    }

    protected override async UniTask LoadData()
    {
        try
        {
            ListData = this._listData;
            ReloadScroll();
        }
        catch (Exception ex)
        {
            ex.ShowException();
        }
    }
}
