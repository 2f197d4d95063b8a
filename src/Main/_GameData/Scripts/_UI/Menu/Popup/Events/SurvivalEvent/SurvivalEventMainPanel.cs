/// The survival event's intro page: the first-rank reward and the time left; "Let's go" starts a run.
public class SurvivalEventMainPanel : BaseEventMainPanel
{
    private BaseEventModel SurvivalEvent => APIManager.Data.EventViewModel.GetSurvival();

    protected override long timeLeft => APIManager.Data.EventViewModel.SurvivalTimeLeft;

    protected override void OnInit()
    {
        // Cells from an earlier opening are destroyed first, so reopening does not stack rewards.
        foreach (var item in rewardCells)
        {
            Destroy(item.gameObject);
        }
        rewardCells.Clear();

        var rewards = SurvivalEvent?.rewards;
        if (rewards == null || rewards.Count == 0)
        {
            return;
        }
        // Only the first reward entry is shown. It gets a trophy cell when it gives trophies, then
        // one cell per item using the value at the same index, then one equipment cell when
        // EquipmentIDs parses as a single number.
        RankingReward rankingReward = rewards[0];
        if (rankingReward.GuildTrophies > 0)
        {
            RewardCell trophy = Instantiate(reward, containerReward);
            trophy.SetTrophy(rankingReward.GuildTrophies);
            rewardCells.Add(trophy);
        }
        for (int i = 0; i < rankingReward.ItemIDs.Count; i++)
        {
            RewardCell item = Instantiate(reward, containerReward);
            // The returned UniTask is not awaited, so the icon loads after the cell is already
            // listed.
            item.InitGameItem(rankingReward.ItemIDs[i], rankingReward.ItemValues[i]);
            rewardCells.Add(item);
        }
        if (int.TryParse(rankingReward.EquipmentIDs, out int equipId))
        {
            RewardCell item = Instantiate(reward, containerReward);
            item.InitEquip(equipId, rankingReward.EquipmentRarities);
            rewardCells.Add(item);
        }
    }

    protected override void PlayClickedAsync()
    {
        SurvivalEventPlay.Play(this, SurvivalEvent);
    }
}
