/*
 * Leaderboard hero: id, string ingame_id and an equipped item list.
 */
using System.Collections.Generic;

public class BaseLeaderboardHeroData
{
    public int id;
    public string ingame_id;
    public List<BaseLeaderboardEquippedData> equipped;
}
