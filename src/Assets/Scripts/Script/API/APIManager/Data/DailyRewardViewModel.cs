/*
 * Fetches and caches the daily reward state and posts claims for a given day. Each call kind has
 * its own cancellation source, so a repeat call cancels the pending one's source.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

[Serializable]
public class DailyRewardViewModel: ViewModel
{
    public DailyRewardData dailyRewardData;
    private CancellationTokenSource getDailyRewardTokenSource, claimedDailyRewardTokenSource;

    public async Task<DailyRewardData> GetDailyRewardData()
    {
        getDailyRewardTokenSource?.Cancel();
        try
        {
            getDailyRewardTokenSource = new CancellationTokenSource();
            // Cached in dailyRewardData; on failure the old value is kept and the error is
            // rethrown.
            dailyRewardData = await APIGame.GetDailyRewardData(getDailyRewardTokenSource.Token);
            return dailyRewardData;
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public async Task<ClaimDailyRewardData> ClaimDailyRewardData(int day)
    {
        claimedDailyRewardTokenSource?.Cancel();
        try
        {
            claimedDailyRewardTokenSource = new CancellationTokenSource();
            // The claim result is returned but not stored, so dailyRewardData keeps its last
            // fetched value.
            return await APIGame.PostClaimDailyReward(day, claimedDailyRewardTokenSource.Token);
        }
        catch (Exception e)
        {
            throw e;
        }
    }
}
