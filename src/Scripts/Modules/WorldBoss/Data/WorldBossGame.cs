/*
 * World boss game record: damage, ended flag, untyped extra_data, boss and user ids.
 */
using Newtonsoft.Json;

public class WorldBossGameModel
{
    public int id;
    public int damage;
    public bool ended;
    public object extra_data;
    public int world_boss_id;
    public int user_id;
}
