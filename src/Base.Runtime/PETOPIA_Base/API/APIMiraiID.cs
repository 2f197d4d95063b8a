/// Mirai ID account service as seen from the game server (reached as `API.APIMiraiID`; no call goes through it yet).
public class APIMiraiID : API
{
    protected override string BaseUrl => APIManager.Config.game.GetFinalUrl(APIManager.Config.Environment);
    protected override string Authorization => APIManager.Config.game.authorizationHeader + ":" + APIGame.AccessToken;
}
