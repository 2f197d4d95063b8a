/// <summary>
/// Optional user fields: nickname, avatar_code and leaderboard_intro strings.
/// </summary>
public class BaseLeaderboardUserExtraData
{
    public string nickname;
    public string avatar_code;
    public string leaderboard_intro;
}
