/// <summary>
/// Plain holder for one daily quest row; QuestWindow fills it from server quest data, and Status
/// drives both the tab badge and what a click does.
/// </summary>
public class QuestRecordData : IQuestItemData
{
    public QuestStatus Status { get; set; }
    public string Name { get; set; }
    public int RewardItem { get; set; }
    public int RewardItemCount { get; set; }
    public int HardPoint { get; set; }
    public int Process { get; set; }
    public bool IsClaim { get; set; }
    public string QuestID { get; set; }
    public string Type { get; set; }
    public ItemRewardDataModel[] ArrItemReward { get; set; }
}
