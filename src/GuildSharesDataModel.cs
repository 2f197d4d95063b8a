/*
 * Holds one guild's share listing as public fields. The share scroll view hands an instance to
 * each row for display.
 */
using Newtonsoft.Json;

public class GuildSharesDataModel
{
	public string guildId;
	public string guildAddress;
	public string guildName;
	public string guildAvatar;
	public int guildLevel;
	public string guildLeader;
	public double sharesQuantity;
	public double sharesPrice;
	public long sharePriceIndex;
	public long miraiPoint;
	public int guildRank;
}
