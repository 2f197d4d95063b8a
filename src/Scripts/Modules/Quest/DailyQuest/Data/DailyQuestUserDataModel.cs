/// <summary>
/// Quest progress record: string id, claimed flag and processed count.
/// </summary>
[System.Serializable]
public class DailyQuestUserDataModel
{
    public string id;
    public bool claimed;
    public int processed;
}
