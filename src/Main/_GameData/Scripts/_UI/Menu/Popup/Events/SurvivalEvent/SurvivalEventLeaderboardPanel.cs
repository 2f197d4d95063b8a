/// The survival event's leaderboard page: plays left today and their cost; ranks count floors survived (no finish line).
public class SurvivalEventLeaderboardPanel : BaseEventLeaderboardPanel
{
    private BaseEventModel SurvivalEvent => APIManager.Data.EventViewModel.GetSurvival();

    protected override long timeLeft => APIManager.Data.EventViewModel.SurvivalTimeLeft;

    protected override void OnInit()
    {
        var survival = SurvivalEvent;
        // For example, Limit 5 with play_count 2 shows "Play 3/5" with the 3 in green; a count of
        // 0 or less shows in red.
        var cnt = survival.Limit - survival.play_count;
        var txtColor = cnt > 0 ? "<color=green>" : "<color=red>";
        txtProgress.text = $"Play {txtColor}{cnt}</color>/{survival.Limit}";

        // The cost turns red when the player's energy is below the play cost.
        var txtColor2 = APIManager.Data.VmMyInfo.MyInfo.energy >= survival.PlayCostItemAmount ? "<color=green>" : "<color=red>";
        txtCost.text = $"{txtColor2}{survival.PlayCostItemAmount}";
        SetCurrencyIcon(survival.PlayCostItem);

        // This is set in OnInit, which Open runs before leaderboardExtraData.Init.
        leaderboardExtraData.IsSurvival = true;
    }

    protected override void PlayClickedAsync()
    {
        SurvivalEventPlay.Play(this, SurvivalEvent);
    }
}
