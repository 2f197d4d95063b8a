/// <summary>
/// Wraps one world boss season record with its time range, display window, code and play cost item.
/// </summary>
public class WorldBossSeasonModel
{
    public WorldBossSeasonData season;
}
public class WorldBossSeasonData
{
    public int id;

    public int time_start;

    public int time_end;

    public int show_time_start;

    public int show_time_end;

    public string code;

    public string play_cost_item;

    public int play_cost_item_amount;
}
