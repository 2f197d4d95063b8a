/*
 * Carries each hero row's model, padding flag and the selected and own ranks; the view data adds
 * the hero id and level.
 */
using System.Collections.Generic;

public class LeaderboardHeroItemData
{
    public int currentSelectedRank;
    public bool isEmptyModel = false;
    public LeaderboardHeroViewData model;
    public int currentUserRank;
}
public class LeaderboardHeroViewData : BaseLeaderboardItemModel
{
    public string heroId;
    public int heroLevel;
    public IEnumerable<CharVisualComponent.ShowHeroEquipmentData> equipmentData;
}
