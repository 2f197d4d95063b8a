/// <summary>
/// Equipped item on a leaderboard entry; its detail object holds ingame_id and rarity.
/// </summary>
public class BaseLeaderboardEquippedData
{
    public int id;
    public int user_id;
    public int equipment_id;
    public string equipment_type;
    public int hero_id;
    public BaseLeaderboardEquipppedDetailData equipment;
}

public class BaseLeaderboardEquipppedDetailData
{
    public string ingame_id;
    public int rarity;
}
