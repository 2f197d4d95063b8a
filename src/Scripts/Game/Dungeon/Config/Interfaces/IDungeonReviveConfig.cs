/*
 * Describes revive rules: wait time, maximum revives, item costs and the health restored for free
 * or paid revives.
 */
namespace LevelEditor.Core
{
    public interface IDungeonReviveConfig
    {
        int ID { get; set; }
        float WaitTime { get; set; }
        int MaxReviveTime { get; set; }
        DungeonReviveItemConfig[] ReviveItemsConfig { get; }
        float FreeReviveHealthPercent { get; set; }
        float PayReviveHealthPercent { get; set; }
    }
}
