/// <summary>
/// Leaderboard row shared by the record types: ids, rank, and nested user, guild and hero data.
/// </summary>
public class BaseLeaderboardData
{
    public int id;
    public object guild_id;
    public int user_id;
    public BaseLeaderboardUserExtraData extra_data;
    public int hero_id;
    public BaseLeaderboardUserData user;
    public BaseLeaderboardGuildData guild;
    public BaseLeaderboardHeroData hero;
    public int rank;

    public string GetGuildName()
    {
        // A missing guild or guild id gives "Not Participate". Otherwise guild.name is returned
        // unchecked, even if it is null.
        if(guild == null || guild.id == null)
        {
            return "Not Participate";
        }
        else
        {
            return guild.name;
        }
    }
}
