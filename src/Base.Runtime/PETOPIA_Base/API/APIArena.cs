/*
 * Arena match-making client. Its base URL comes from the APIManager match-making config for the
 * current environment, and both calls return only the response's "data" field.
 */
using BestHTTP;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;


public class APIArena : API
{
    protected override string BaseUrl => APIManager.Config.matchMaking.GetFinalUrl(APIManager.Config.Environment);

    public async Task<ArenaMatchInfo> GetMatchInfo(int matchId)
    {
        return await Request<ArenaMatchInfo>($"v1/match/{matchId}", "data", null, HTTPMethods.Get);
    }

    public async Task<MatchPlayerData> ValidateToken(string token, int matchId)
    {
        Dictionary<string, object> body = CreatePostBodyData(
            ("token", token),
            ("match_id", matchId)
            );
        // Explicit POST with a JSON body of token and match_id.
        return await Request<MatchPlayerData>($"v1/match/validate-token", "data", body, HTTPMethods.Post);
    }
}
