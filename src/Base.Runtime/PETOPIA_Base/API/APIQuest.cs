/*
 * Wraps the game server's daily quest and achievement endpoints. Every call builds its URL from
 * the configured environment's game URL and authenticates with the configured header name joined
 * by a colon to APIGame's current access token. That token must therefore be set before any of
 * these calls is made.
 */
using BestHTTP;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;

/// Daily quests and achievements on the game server (reached as `API.APIQuest`).
public class APIQuest : API
{
    protected override string BaseUrl => APIManager.Config.game.GetFinalUrl(APIManager.Config.Environment);
    protected override string Authorization => APIManager.Config.game.authorizationHeader + ":" + APIGame.AccessToken;

    public async UniTask<List<DailyQuestDataModel>> GetDailyQuestData()
    {
        return await Request<List<DailyQuestDataModel>>("v1/quest/daily", "data", null, HTTPMethods.Get);
    }

    public async UniTask<List<DailyQuestUserDataModel>> GetDailyQuestUserData()
    {
        return await Request<List<DailyQuestUserDataModel>>("v1/quest/daily/user-data", "data", null, HTTPMethods.Get);
    }

    public async UniTask<long> GetDailyQuestUserTimeLeft()
    {
        // Returned as a bare long; nothing in this code fixes its unit.
        return await Request<long>("v1/quest/daily/time-left", "data", null, HTTPMethods.Get);
    }

    public async UniTask ClaimDailyQuest(string questId)
    {
        // The body is the single pair quest_id to questId, and the response is discarded, so the
        // caller gets no result back from the claim.
        await RequestJObject("v1/quest/daily/claim", CreatePostBodyData(("quest_id", questId)), HTTPMethods.Post);
    }

    public async UniTask<List<AchievementDataModel>> GetAchievement()
    {
        return await Request<List<AchievementDataModel>>("v1/quest/achievement", "data", null, HTTPMethods.Get);
    }

    public async UniTask PostClaimAchievement(string questId)
    {
        // Same body shape as the daily claim, sent to the achievement claim endpoint instead.
        await RequestJObject("v1/quest/achievement/claim", CreatePostBodyData(("quest_id", questId)), HTTPMethods.Post);
    }
}
