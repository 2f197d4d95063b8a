/*
 * Pairs an achievement's definition with its progress model for one cell.
 */
using CombatSystem.Core;

public class AchievementItemData
{
    public IAchivementData AchivementData { get; set; }
    public AchievementDataModel DataModel { get; set; }
}
