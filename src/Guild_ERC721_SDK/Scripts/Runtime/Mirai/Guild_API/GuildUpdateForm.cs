/// <summary>
/// Plain data holder for the guild fields sent when updating a guild's name, description, avatar,
/// seat price and earning shares.
/// </summary>
public class UpdateGuildForm
{
    public string guildId;
    public string guildName;
    public string guildDescription;
    public double seatPrice;
    public string avatar;
    public float masterEarning;
    public float fractionEarning;
}
