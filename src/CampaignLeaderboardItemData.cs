/// <summary>
/// Row payload from GetDataAt: model, padding flag, and selected and own ranks for highlighting.
/// </summary>
public class LeaderboardCampaignItemData
{
    public LeaderboardCampaignViewData model;
    public bool isEmptyModel = false;
    public int currentSelectedRank;
    public int currentUserRank;
}
public class LeaderboardCampaignViewData : BaseLeaderboardItemModel
{
    public int highestValue;
}
