/// <summary>
/// Popup properties carrying three title texts and the event's MonsterDefeatData.
/// </summary>
public class MonsterDefeatEventGuildLeaderboardRewardPopupProperties : IEventLeaderboardRewardPopupPropertyData
{
    public string Title { get; set; }
    public string Subtitle { get; set; }
    public string TableTitle { get; set; }
    public MonsterDefeatData data;
}
