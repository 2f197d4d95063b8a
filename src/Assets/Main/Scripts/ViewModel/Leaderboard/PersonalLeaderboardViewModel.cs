/*
 * Wraps three personal-profile requests to APIGame: posting a new introduction, and fetching the
 * campaign and hero leaderboards. Each fetch stores its response in the matching property before
 * returning it, so readers see the last successful result. A failing request leaves the property
 * as it was, and the exception reaches the caller.
 */
using System;
using System.Threading.Tasks;

public class PersonalLeaderboardViewModel : ViewModel
{
    public HeroLeaderboardData HeroLeaderboard { get; private set; }
    public CampaignLeaderboardData CampaignLeaderboard { get; private set; }

    public async Task UpdatePersonalIntroduction(string content)
    {
        try
        {
            await APIGame.PostUpdateIntroduction(content);
        }
        catch (Exception e)
        {
            throw e;
        }
    }
    
    public async Task<CampaignLeaderboardData> FetchPersonalCampaignLeaderboard()
    {
        try
        {
            var data = await APIGame.GetPersonalCampaignLeaderboardData();
            CampaignLeaderboard = data;
            return CampaignLeaderboard;
        }
        catch (Exception e)
        {
            throw e;
        }
    }
    
    public async Task<HeroLeaderboardData> FetchPersonalHeroLeaderboard()
    {
        try
        {
            var data = await APIGame.GetPersonalHeroLeaderboard();
            HeroLeaderboard = data;
            return HeroLeaderboard;
        }
        catch (Exception e)
        {
            throw e;
        }
    }
}
