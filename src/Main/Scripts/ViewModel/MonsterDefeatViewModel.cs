/*
 * Loads the monster-defeat event list through a ViewModelFetch and, as a side effect, rebuilds a
 * static dictionary keyed by monster ID. For each event that has extra data and has not ended, it
 * fetches that event's leaderboard. When the current user from APIManager's profile has a rank
 * entry, it records the event, a kill counter at zero, and the user's defeat data for display.
 */
using System.Collections.Generic;
using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
[Serializable]
public class MonsterDefeatViewModel : ViewModel
{
    [field: SerializeField] public ViewModelFetch<List<MonsterDefeatData>> VmListMonsterDefeat { get; set; } =
        new(FetchData);

    public static Dictionary<int, MonsterDefeatSendServer> DictMonsterDefeated = new();

    private static async UniTask<List<MonsterDefeatData>> FetchData()
    {
        List<MonsterDefeatData> data = await APIGame.ListEventMonsterDefeat();
        // Replaced only after the list loads, so entries from an earlier fetch are dropped; a
        // failure partway leaves the partly filled new dictionary.
        DictMonsterDefeated = new Dictionary<int, MonsterDefeatSendServer>();
        for (int i = 0; i < data.Count; i++)
        {
            MonsterDefeatData ele = data[i];
            if (ele.extra_data != null & !ele.is_end)
            {
                LeaderboardModel dataModel = await APIGame.ListLeaderboardBasedEvent(ele.EventID);

                var myInfo = APIManager.Data.VmMyInfo.MyInfo;
                Rank rankDataMe = dataModel.leaderboard.Find(x => x.user_id.Equals(myInfo.id));
                if (rankDataMe != null)
                {
                    // Add throws ArgumentException if two qualifying events share a MonsterID.
                    DictMonsterDefeated.Add(ele.MonsterID, new MonsterDefeatSendServer
                    {
                        dataOrigin = ele,
                        accumulateKilled = 0,
                        dataDisplay = rankDataMe.extra_data.monster_defeated
                    });
                }
            }
        }

        return data;
    }
}

/// <summary>
/// Per-monster record: the event as loaded, the user's leaderboard defeat data for display, and a
/// kill counter that FetchData starts at 0.
/// </summary>
[Serializable]
public class MonsterDefeatSendServer
{
    public bool isEnd;
    public MonsterDefeatExtraData dataDisplay;
    public MonsterDefeatData dataOrigin;
    public int accumulateKilled = 0;
}
