using BestHTTP;
using Cysharp.Threading.Tasks;

/// Mirai Hub market data, asked through the game server (reached as `API.APIMiraiHub`).
public class APIMiraiHub : API
{
    protected override string BaseUrl => APIManager.Config.game.GetFinalUrl(APIManager.Config.Environment);
    protected override string Authorization => APIManager.Config.game.authorizationHeader + ":" + APIGame.AccessToken;

    public async UniTask<MiraiListingData> GetMiraiShopDataBasedListingId(string listingId)
    {
        return await Request<MiraiListingData>($"v1/mirai-hub/listing/{System.Uri.EscapeDataString(listingId ?? "")}", "data", null, HTTPMethods.Get);
    }
}
