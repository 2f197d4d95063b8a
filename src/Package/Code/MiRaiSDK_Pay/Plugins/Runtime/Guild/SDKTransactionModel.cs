/// <summary>
/// Value type pairing one guild transaction's type, guild, user, amount and price with its history
/// metadata; the constructor assigns each field as given, and copies of the struct share the same
/// metadata object.
/// </summary>
public struct TransactionHistoryModel 
{
    public string type;
    public string guildId;
    public string userId; 
    public long amount;
    public double price;
    public GuildHistoryMetadata metaData;

    public TransactionHistoryModel(string type, string guildId, string userId, long amount, double price, GuildHistoryMetadata metaData)
    {
        this.type = type;
        this.guildId = guildId;
        this.userId = userId;
        this.amount = amount;
        this.price = price;
        this.metaData = metaData;
    }
}
