/*
 * Shows the player's final survival rank and lets them claim its reward once. Init looks the
 * player up in the event's rank map and shows the claim button only when the player is ranked and
 * has not yet claimed. Claiming posts the claim, refreshes the events and the leaderboard, then
 * opens the rewards popup for the player's rank.
 */
using System;
using System.Collections.Generic;

/// The survival event's result page after it ends: the final rank and, once, the claim of its reward.
public class SurvivalEventResultPanel : BaseEventResultPanel
{
    private BaseEventViewModel EventViewModel => APIManager.Data.EventViewModel;

    protected override void Init()
    {
        isClaimClick = false;
        leaderboardExtraData.IsSurvival = true;
        IsInRank = EventViewModel.dicRankByUserId.TryGetValue(APIManager.Data.VmMyInfo.MyInfo.id, out rank);
        // A missing survival event counts as unclaimed.
        btnClaim.gameObject.SetActive(IsInRank && !(EventViewModel.GetSurvival()?.claimed ?? false));
    }

    protected override async void ClaimListener()
    {
        // Taps are ignored while a claim is running.
        if (isClaimClick)
        {
            return;
        }
        isClaimClick = true;
        try
        {
            this.ShowApiLoadingScreen(true);
            // The events and the leaderboard are fetched again after the claim, so SetReward reads
            // the updated leaderboard.
            await EventViewModel.PostClaimReward(APIGame.SurvivalEvent);
            await EventViewModel.GetAllEvent();
            await EventViewModel.GetEventLeaderboard(APIGame.SurvivalEvent);
            this.HideApiLoadingScreen();
            SetReward();
        }
        catch (Exception e)
        {
            this.HideApiLoadingScreen();
            this.ShowException(e);
        }
        // This runs after both success and failure, so the button hides either way and the guard
        // is reset.
        btnClaim.gameObject.SetActive(false);
        isClaimClick = false;
    }

    protected override void SetReward()
    {
        if (!IsInRank || rank == null)
        {
            return;
        }
        // Picks the reward whose Rank equals the player's rank; if none matches, no popup opens.
        var rankingReward = EventViewModel.LeaderboardModel.rewards.Find(x => x.Rank == rank.rank);
        if (rankingReward == null)
        {
            return;
        }
        var items = new List<KeyValuePair<int, int>>();
        for (int i = 0; i < rankingReward.ItemIDs.Count; i++)
        {
            items.Add(new KeyValuePair<int, int>(rankingReward.ItemIDs[i], rankingReward.ItemValues[i]));
        }
        var equipments = new List<KeyValuePair<int, int>>();
        if (int.TryParse(rankingReward.EquipmentIDs, out int equipId))
        {
            equipments.Add(new KeyValuePair<int, int>(equipId, rankingReward.EquipmentRarities));
        }
        var properties = new RewardCollectedPopupProperties(items, equipments, new List<int>());
        properties.SetTroph(rankingReward.GuildTrophies);
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.RewardCollectedPopup, properties));
    }
}
