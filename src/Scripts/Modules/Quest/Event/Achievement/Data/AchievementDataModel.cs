/// <summary>
/// Achievement state: ids, Process and processed counts, can_claim and claimed flags.
/// </summary>
[System.Serializable]
public class AchievementDataModel
{
    public string ID;
    public string QuestID;
    public int Process;
    public bool can_claim;
    public bool claimed;
    public int processed;
}
