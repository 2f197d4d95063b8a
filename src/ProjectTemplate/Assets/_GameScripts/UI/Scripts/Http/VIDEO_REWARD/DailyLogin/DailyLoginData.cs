/// <summary>
/// Plain record for one login day: its number, whether it was received, and the granted item id and
/// count, all set by the constructor.
/// </summary>
public class DailyLoginData
{
    public int day;
    public bool received;
    public int itemId;
    public int itemCount;

    public DailyLoginData(int day, bool received, int itemId, int itemCount)
    {
        this.day = day;
        this.received = received;
        this.itemId = itemId;
        this.itemCount = itemCount;
    }
}
