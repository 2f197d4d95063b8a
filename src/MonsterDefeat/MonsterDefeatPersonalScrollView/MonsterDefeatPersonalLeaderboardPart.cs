/*
 * Loads an event leaderboard into ListData and shows it in an EnhancedScroller. OpenWithParam
 * stores the event's MonsterDefeatData before the base open runs, because LoadData reads its
 * EventID and rewards. LoadData builds one row model per leaderboard entry and pairs entry i with
 * reward tier data.rewards[i]. It also fills the separate itemMyRank view with the current user's
 * row. GetCellView fills each recycled cell from ListData by index.
 */
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Content;
using CombatSystem.Core;
using Cysharp.Threading.Tasks;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

public class MonsterDefeatPersonalLeaderboardPart : ScrollRowBasePanel<MonsterDefeatRankingModel, ItemUIMonsterLeaderboard>
{
    private MonsterDefeatData data;
    [SerializeField] private ItemUIMonsterLeaderboard itemMyRank;

    public override void OpenWithParam(params object[] instantiateData)
    {
        if (instantiateData.Length == 0)
        {
            return;
        }

        // The cast throws if the first parameter is not MonsterDefeatData; on empty or null input
        // the base open is skipped.
        data = (MonsterDefeatData)instantiateData[0];
        if (data == null)
        {
            return;
        }

        base.OpenWithParam(instantiateData);
    }

    protected override async UniTask LoadData()
    {
        try
        {
            this.ShowApiLoadingScreen(true);
            //get ranking
            //find myranking 
            var myInfo = APIManager.Data.VmMyInfo.MyInfo;
            var leaderboardModel = await APIGame.ListLeaderboardBasedEvent(data.EventID);
            int totalLeaderboard = leaderboardModel.leaderboard.Count;
            for (int i = 0; i < totalLeaderboard; i++)
            {
                var iLeaderboard = leaderboardModel.leaderboard[i];
                var userExtraData = iLeaderboard.user.extra_data;
                var userAvatarCode = userExtraData.avatar_code;
                var userName = userExtraData.nickname;
                // For the signed-in user's entry, the avatar and name come from the local MyInfo
                // profile instead of the leaderboard copy.
                if (iLeaderboard.user_id.Equals(myInfo.id))
                {
                    //set info
                    userAvatarCode = myInfo.extra_data.avatar_code;
                    userName = myInfo.Name;
                }

                // Rewards are matched by position, not by rank: the third entry gets
                // data.rewards[2]. Fewer tiers than entries throws, and the catch below handles
                // it.
                var rewardData = data.rewards[i];
                List<ItemRewardData> item = new List<ItemRewardData>();
                // ToList gives a new list, so appending equipment leaves rewardData.ItemRewards
                // unchanged; items come first, then equipment.
                item = rewardData.ItemRewards.Select(x => x).ToList();
                for (int j = 0; j < rewardData.EquipmentRewards.Count; j++)
                {
                    item.Add(rewardData.EquipmentRewards[j]);
                }

                ListData.Add(new MonsterDefeatRankingModel()
                {
                    rank = iLeaderboard.rank,
                    userId = iLeaderboard.user_id,
                    avatarCode = userAvatarCode,
                    nickName = userName,
                    rewardData = rewardData,
                    guildTrophy = rewardData.GuildTrophies,
                    listReward = item,
                    killedData = iLeaderboard.extra_data.monster_defeated
                });
            }

            // Find returns the first matching row or null; if the user is not on the board,
            // itemMyRank is not updated.
            var myRanking = ListData.Find(x => x.userId.Equals(myInfo.id));
            if (myRanking != null)
            {
                // Forget starts the load without waiting, so the loading screen hides before this
                // row's sprites arrive.
                itemMyRank.LoadData(myRanking).Forget();
            }

            this.HideApiLoadingScreen();
        }
        catch (System.Exception e)
        {
            // The loading screen is hidden on failure too, and rows added before the failure
            // remain in ListData.
            this.HideApiLoadingScreen();
            e.ShowException();
        }
    }

    public override EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        EnhancedScrollerCellView cellView = scroller.GetCellView(prefabCellView);
        ItemUIMonsterLeaderboard itemUI = cellView.GetComponent<ItemUIMonsterLeaderboard>();
        MonsterDefeatRankingModel data = ListData[dataIndex];
        // The row load runs unawaited, so the cell is activated and returned while its sprites and
        // guild info are still loading.
        itemUI.LoadData(data).Forget();
        cellView.gameObject.SetActive(true);
        return cellView;
    }
}
