/*
 * Racing event result panel. Init decides whether the claim button shows. ClaimListener claims the
 * reward and refreshes event data, then SetReward opens a reward popup for the player's rank.
 */
using Cysharp.Threading.Tasks;
using Mirai.AWallet;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RacingEventResultPanel : BaseEventResultPanel
{
    BaseEventViewModel racingEventViewModel { get { return APIManager.Data.EventViewModel; } }

    protected override void Init()
    {
        isClaimClick = false;
        var userId = APIManager.Data.VmMyInfo.MyInfo.id;
        IsInRank = racingEventViewModel.dicRankByUserId.ContainsKey(userId);
        // A missing racing event counts as unclaimed.
        var claimed = racingEventViewModel.GetRacing()?.claimed ?? false;
        if (IsInRank)
        {
            rank = racingEventViewModel.dicRankByUserId[userId];
            var isFinished = rank.extra_data.finished;
            // Claiming needs a rank, a finished run and no earlier claim.
            btnClaim.gameObject.SetActive(!claimed && isFinished);
        }
        else
        {
            btnClaim.gameObject.SetActive(false);
        }
    }

    protected async override void ClaimListener()
    {
        // isClaimClick blocks repeat taps while the requests are awaited.
        if (isClaimClick)
        {
            return;
        }
        isClaimClick = true;
        try
        {
            this.ShowApiLoadingScreen(true);
            // Claims first, then reloads all events and the race leaderboard, so SetReward reads
            // the updated rewards list.
            await APIManager.Data.EventViewModel.PostClaimReward(APIGame.RaceEvent);
            await APIManager.Data.EventViewModel.GetAllEvent();
            await APIManager.Data.EventViewModel.GetEventLeaderboard(APIGame.RaceEvent);
            this.HideApiLoadingScreen();
            btnClaim.gameObject.SetActive(false);
            SetReward();
            isClaimClick = false;
        }
        catch (Exception e)
        {
            this.HideApiLoadingScreen();
            this.ShowException(e);
            // On failure the button is hidden as well, and it reappears only when Init runs again.
            btnClaim.gameObject.SetActive(false);
            isClaimClick = false;
        }
    }

    /// <summary>
    /// For each rewards entry whose Rank equals the player's rank, it builds (id, value) item
    /// pairs, an equipment pair when EquipmentIDs parses, an empty third list and the trophy count.
    /// It then posts OpenWindow for RewardCollectedPopup. For example, ItemIDs [3] with ItemValues
    /// [20] gives the pair (3,20).
    /// </summary>
    protected override void SetReward()
    {
        if (IsInRank)
        {
            if (rank == null) { return; }
            foreach (var rankingReward in racingEventViewModel.LeaderboardModel.rewards)
            {
                if (rankingReward.Rank == rank.rank)
                {
                    List<KeyValuePair<int, int>> rewardItems = new List<KeyValuePair<int, int>>();
                    int index = 0;
                    foreach (int id in rankingReward.ItemIDs)
                    {
                        rewardItems.Add(new KeyValuePair<int, int>(id, rankingReward.ItemValues[index]));
                        index++;
                    }

                    List<KeyValuePair<int, int>> equip = new List<KeyValuePair<int, int>>();
                    if (int.TryParse(rankingReward.EquipmentIDs, out int heroId))
                    {
                        equip.Add(new KeyValuePair<int, int>(heroId, rankingReward.EquipmentRarities));
                    }
                    List<int> lsThu = new List<int>();
                    var rewardCollectedPopup = new RewardCollectedPopupProperties(rewardItems, equip, lsThu);
                    rewardCollectedPopup.SetTroph(rankingReward.GuildTrophies);
                    APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.RewardCollectedPopup, rewardCollectedPopup, false, false));
                }
            }
        }
    }
}
