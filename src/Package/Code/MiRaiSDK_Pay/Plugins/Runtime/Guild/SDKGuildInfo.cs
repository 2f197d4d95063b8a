/*
 * Plain data holders for guild history: GuildHistoryMetadata carries the fields of one history
 * action and can nest an owner record and before/after guild snapshots, while UpdatedGuildData
 * derives a profit split from its own share fields and SDKGuildHelperException carries only a
 * message.
 */
using System;
using System.Collections.Generic;

public class GuildHistoryMetadata
{
    public string action;
    public string item_id;
    public int amount;
    public string user_name;
    public string boss_name;
    public int damage;
    public string quest_name;
    public string event_name;
    public int earned_trophies;
    public int rank;
    public string name;
    public List<string> users;
    public double slotPrice;
    public double rewardShareForMembers;
    public double guildOwnerShare;
    public CreateGuildHistoryOwner owner;
    public UpdatedGuildData prevGuild;
    public UpdatedGuildData updatedGuild;
}
public class CreateGuildHistoryOwner
{
    public string userId;
    public string address;
}
public class UpdatedGuildData
{
    public string _id;
    public string address;
    public string name;
    public double slotPrice;
    public double rewardShareForMembers;
    public double txGuildOwnerShare;
    public double guildOwnerShare;
    Mirai.ProfitPercentConfig _profitPercentConfig;
    /// <summary>
    /// Built on first read and then cached, so later edits to the share fields are not reflected;
    /// e.g. guildOwnerShare 0.2 and rewardShareForMembers 0.5 give arguments 0.1 and 0.5.
    /// </summary>
    public Mirai.ProfitPercentConfig ProfitPercentConfig => _profitPercentConfig ??= new Mirai.ProfitPercentConfig(guildOwnerShare * (1d - rewardShareForMembers), rewardShareForMembers);
}
public class SDKGuildHelperException : Exception
{
    public SDKGuildHelperException(string message) : base(message) { }
}
