/*
 * Wraps two arena API calls as awaitable methods; GetMatchInfo also keeps its result in matchInfo,
 * while ValidateToken only returns its result, and failures reach the caller.
 */
using System.Threading.Tasks;

public class ArenaViewModel : ViewModel
{
    public ArenaMatchInfo matchInfo;

    public ArenaRoomConnectData roomConnectData;
    public async Task<ArenaMatchInfo> GetMatchInfo(int matchId)
    {
        try
        {
            // matchInfo is assigned only when the call succeeds, so after an exception it keeps
            // its earlier value.
            matchInfo = await API.Arena.GetMatchInfo(matchId);
            return matchInfo;
        }
        catch (System.Exception e)
        {
            throw e;
        }
    }

    public async Task<MatchPlayerData> ValidateToken(string token, int matchId)
    {
        try
        {
            return await API.Arena.ValidateToken(token, matchId);
        }
        catch (System.Exception e)
        {
            throw e;
        }
    }
}
