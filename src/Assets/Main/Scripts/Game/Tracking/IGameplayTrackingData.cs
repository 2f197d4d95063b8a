/*
 * Fields of one gameplay tracking record: mode, floor, hero and monster levels, monster count,
 * damage, and play time stored as a string.
 */
namespace CombatSystem.Core
{
    public interface IGameplayTrackingData
    {
        string Mode { get; set; }
        int Floor { get; set; }
        int LevelHero { get; set; }
        string TimePlay { get; set; }
        int LevelMonster { get; set; }
        int MonsterCount { get; set; }
        float DamageCount { get; set; }
    }
}
