using BestHTTP;
using Cysharp.Threading.Tasks;

/// Upload of the tracking logs batched by Tracking.TrackingManager (reached as `API.Tracking`).
public class APITracking : API
{
    protected override string BaseUrl => APIManager.Config.game.GetFinalUrl(APIManager.Config.Environment);
    protected override string Authorization => APIManager.Config.game.authorizationHeader + ":" + APIGame.AccessToken;

    public async UniTask SendLogs(Tracking.TrackingMobileDto logs)
    {
        await RequestJObject("v1/tracking/logs", logs, HTTPMethods.Post);
    }
}
